using System;

namespace SpaceExplorer
{
    /// <summary>
    /// Holds camera position C and three axes DA, DB, DC, expressed in world coordinates, that the
    /// rotations below turn and RestaurarEixos rebuilds.
    /// </summary>
    class Axis
    {
        public double CX = 0;
        public double CY = 0;
        public double CZ = 0;

        public float DAX = 1;
        public float DAY = 0;
        public float DAZ = 0;

        public float DBX = 0;
        public float DBY = 1;
        public float DBZ = 0;

        public float DCX = 0;
        public float DCY = 0;
        public float DCZ = 1;

        /// <summary>
        /// Number of small steps per radian; each step turns two axes by about 1/MvsSpd radian.
        /// </summary>
        public float MvsSpd = 100;

        //Convertem o sistema de coordenadas em relação à rotação da câmera
        //Esta função gira os eixos, apontados como DA, DB e DC respectivamente, em relação ao eixo DC.
        //Este eixo é paralelo à reta perpendicular à superfície da Tela.
        //A rotação é a da camera, ou seja, se o dedo do usuario "empurra" o ponto no sentido horario, os eixos não girarão sentido anti-horario
        //Como se o eixo "empurrasse" o dedo do usuario, tornando a interface mais natural.
        public void  GIRxy(float Rp)
        {
            float InterX, InterY, InterZ, SpdI;
            int A;
            if (Rp > 0)
            {
                //com este laço sempre na mesma velocidade não importa se é sistema busy
                Rp *= 157;
                // Rp times 157 splits into whole steps plus a fraction. Rp 0.5 gives 78.5, so 78
                // steps and SpdI 0.005.
                SpdI = Rp - (int)(Math.Floor(Rp));
                SpdI = SpdI / MvsSpd;
                for (A = 0; A < (int)(Math.Floor(Rp)); A++)
                {
                    InterX = DAX / MvsSpd;
                    InterY = DAY / MvsSpd;
                    InterZ = DAZ / MvsSpd;
                    // DA is updated from DB before DB uses the saved old DA, so each step is only
                    // an approximate rotation and axis lengths drift. Call RestaurarEixos to
                    // correct this.
                    DAX += DBX / MvsSpd;
                    DAY += DBY / MvsSpd;
                    DAZ += DBZ / MvsSpd;
                    DBX -= InterX;
                    DBY -= InterY;
                    DBZ -= InterZ;
                }
                InterX = DAX * SpdI;
                InterY = DAY * SpdI;
                InterZ = DAZ * SpdI;
                DAX += DBX * SpdI;
                DAY += DBY * SpdI;
                DAZ += DBZ * SpdI;
                DBX -= InterX;
                DBY -= InterY;
                DBZ -= InterZ;
            }
            // Rp was multiplied above, but its sign is unchanged, so at most one branch runs. Rp
            // of 0 leaves the axes untouched.
            if (Rp < 0)
            {
                //com este laço sempre na mesma velocidade não importa se é sistema busy
                Rp *= -157;
                SpdI = Rp - (int)(Math.Floor(Rp));
                SpdI = SpdI / MvsSpd;
                for (A = 0; A < (int)(Math.Floor(Rp)); A++)
                {
                    InterX = DAX / MvsSpd;
                    InterY = DAY / MvsSpd;
                    InterZ = DAZ / MvsSpd;
                    // Mirror of the positive branch with the signs swapped, which turns the axes
                    // the other way.
                    DAX -= DBX / MvsSpd;
                    DAY -= DBY / MvsSpd;
                    DAZ -= DBZ / MvsSpd;
                    DBX += InterX;
                    DBY += InterY;
                    DBZ += InterZ;
                }
                InterX = DAX * SpdI;
                InterY = DAY * SpdI;
                InterZ = DAZ * SpdI;
                DAX -= DBX * SpdI;
                DAY -= DBY * SpdI;
                DAZ -= DBZ * SpdI;
                DBX += InterX;
                DBY += InterY;
                DBZ += InterZ;
            }
        }
        /// <summary>
        /// Same scheme as GIRxy, but turns DA and DC, leaving DB fixed.
        /// </summary>
        public void GIRxz(float Rp)
        {
            float InterX, InterY, InterZ, SpdI;
            int A;
            if (Rp > 0)
            {
                //com este laço sempre na mesma velocidade não importa se é sistema busy
                Rp *= 157;
                SpdI = Rp - (int)(Math.Floor(Rp));
                SpdI = SpdI / MvsSpd;
                for (A = 0; A < (int)(Math.Floor(Rp)); A++)
                {
                    InterX = DAX / MvsSpd;
                    InterY = DAY / MvsSpd;
                    InterZ = DAZ / MvsSpd;
                    DAX += DCX / MvsSpd;
                    DAY += DCY / MvsSpd;
                    DAZ += DCZ / MvsSpd;
                    DCX -= InterX;
                    DCY -= InterY;
                    DCZ -= InterZ;
                }
                InterX = DAX * SpdI;
                InterY = DAY * SpdI;
                InterZ = DAZ * SpdI;
                DAX += DCX * SpdI;
                DAY += DCY * SpdI;
                DAZ += DCZ * SpdI;
                DCX -= InterX;
                DCY -= InterY;
                DCZ -= InterZ;
            }
            if (Rp < 0)
            {
                //com este laço sempre na mesma velocidade não importa se é sistema busy
                Rp *= -157;
                SpdI = Rp - (int)(Math.Floor(Rp));
                SpdI = SpdI / MvsSpd;
                for (A = 0; A < (int)(Math.Floor(Rp)); A++)
                {
                    InterX = DAX / MvsSpd;
                    InterY = DAY / MvsSpd;
                    InterZ = DAZ / MvsSpd;
                    DAX -= DCX / MvsSpd;
                    DAY -= DCY / MvsSpd;
                    DAZ -= DCZ / MvsSpd;
                    DCX += InterX;
                    DCY += InterY;
                    DCZ += InterZ;
                }
                InterX = DAX * SpdI;
                InterY = DAY * SpdI;
                InterZ = DAZ * SpdI;
                DAX -= DCX * SpdI;
                DAY -= DCY * SpdI;
                DAZ -= DCZ * SpdI;
                DCX += InterX;
                DCY += InterY;
                DCZ += InterZ;
            }
        }
        /// <summary>
        /// Same scheme as GIRxy, but turns DB and DC, leaving DA fixed.
        /// </summary>
        public void GIRyz(float Rp)
        {
            float InterX, InterY, InterZ, SpdI;
            int A;
            if (Rp > 0)
            {
                //com este laço sempre na mesma velocidade não importa se é sistema busy
                Rp *= 157;
                SpdI = Rp - (int)(Math.Floor(Rp));
                SpdI = SpdI / MvsSpd;
                for (A = 0; A < (int)(Math.Floor(Rp)); A++)
                {
                    InterX = DBX / MvsSpd;
                    InterY = DBY / MvsSpd;
                    InterZ = DBZ / MvsSpd;
                    DBX += DCX / MvsSpd;
                    DBY += DCY / MvsSpd;
                    DBZ += DCZ / MvsSpd;
                    DCX -= InterX;
                    DCY -= InterY;
                    DCZ -= InterZ;
                }
                InterX = DBX * SpdI;
                InterY = DBY * SpdI;
                InterZ = DBZ * SpdI;
                DBX += DCX * SpdI;
                DBY += DCY * SpdI;
                DBZ += DCZ * SpdI;
                DCX -= InterX;
                DCY -= InterY;
                DCZ -= InterZ;
            }
            if (Rp < 0)
            {
                //com este laço sempre na mesma velocidade não importa se é sistema busy
                Rp *= -157;
                SpdI = Rp - (int)(Math.Floor(Rp));
                SpdI = SpdI / MvsSpd;
                for (A = 0; A < (int)(Math.Floor(Rp)); A++)
                {
                    InterX = DBX / MvsSpd;
                    InterY = DBY / MvsSpd;
                    InterZ = DBZ / MvsSpd;
                    DBX -= DCX / MvsSpd;
                    DBY -= DCY / MvsSpd;
                    DBZ -= DCZ / MvsSpd;
                    DCX += InterX;
                    DCY += InterY;
                    DCZ += InterZ;
                }
                InterX = DBX * SpdI;
                InterY = DBY * SpdI;
                InterZ = DBZ * SpdI;
                DBX -= DCX * SpdI;
                DBY -= DCY * SpdI;
                DBZ -= DCZ * SpdI;
                DCX += InterX;
                DCY += InterY;
                DCZ += InterZ;
            }
        }
        /// <summary>
        /// Rebuilds an orthonormal frame from DA and DB and then sets the camera position. DA and
        /// DB must be non-zero and not parallel; otherwise RX is 0 and the axes become NaN.
        /// </summary>
        public void RestaurarEixos(double pX, double pY, double pZ)
        {
            float X, Y, Z, RX;
            // The new DC is DA cross DB, normalised.
            X = DAY * DBZ - DAZ * DBY;
            Y = DAZ * DBX - DAX * DBZ;
            Z = DAX * DBY - DAY * DBX;
            RX = Convert.ToSingle(Math.Sqrt(X * X + Y * Y + Z * Z));
            X /= RX;
            Y /= RX;
            Z /= RX;
            DCX = X;
            DCY = Y;
            DCZ = Z;

            // DB is recomputed from DA and the new DC, so it ends up exactly perpendicular to
            // both.
            X = DAY * DCZ - DAZ * DCY;
            Y = DAZ * DCX - DAX * DCZ;
            Z = DAX * DCY - DAY * DCX;
            RX = Convert.ToSingle(Math.Sqrt(X * X + Y * Y + Z * Z));
            X /= RX;
            Y /= RX;
            Z /= RX;
            //sinal negatico para girar no sentido correto
            DBX = -X;
            DBY = -Y;
            DBZ = -Z;

            // DA keeps its direction; only its length is reset to 1.
            X = DAX;
            Y = DAY;
            Z = DAZ;
            RX = Convert.ToSingle(Math.Sqrt(X * X + Y * Y + Z * Z));
            X /= RX;
            Y /= RX;
            Z /= RX;
            DAX = X;
            DAY = Y;
            DAZ = Z;

            CX = pX;
            CY = pY;
            CZ = pZ;

        }

        //calcula o ponto em relaçao da posição da câmera e da rotação
        public float[] CalculateOb(double oX, double oY, double oZ)
        {
            float[] Result = new float[4];
            float dist, X, Y, Z;
            X = (float)(oX - CX); Y = (float)(oY - CY); Z = (float)(oZ - CZ);
            dist = (float)Math.Sqrt(X * X + Y * Y + Z * Z);
            // Skipping a distance of 0 avoids dividing by zero.
            if (dist > 0)
            {
                X /= dist; Y /= dist; Z /= dist;
                Result[0] = DAX * X + DAY * Y + DAZ * Z;
                Result[1] = DBX * X + DBY * Y + DBZ * Z;
                Result[2] = DCX * X + DCY * Y + DCZ * Z;
                Result[3] = dist;
            }
            return Result;
        }
        //calcula o ponto em relaçao da posição da câmera e da rotaçao, sem normalizar a distância
        public double[] CalculateOb_Pr(double oX, double oY, double oZ)
        {
            double[] Result = new double[3];
            oX -= CX; oY -= CY; oZ -= CZ;
            Result[0] = DAX * oX + DAY * oY + DAZ * oZ;
            Result[1] = DBX * oX + DBY * oY + DBZ * oZ;
            Result[2] = DCX * oX + DCY * oY + DCZ * oZ;
            return Result;
        }
    }
}
