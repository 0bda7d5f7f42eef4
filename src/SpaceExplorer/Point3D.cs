using System;
using System.Drawing;

namespace SpaceExplorer
{
    /// <summary>
    /// One surface vertex of an object. It carries its normal, its colours, atmosphere scales and
    /// data per camera.
    /// </summary>
    class Point3D
    {
        public int Id;
        public double X, Y, Z; //local relativo ao 0,0,0 do objeto
        public float dX, dY, dZ; //vetor para o mergulho de superfície
        public bool Visible = true;
        public Boolean Ring = false;

        public float Horizon = 0;
        public float Spec = 1;//reflexão especular
        public float Rflx = 0;//reflexão do ambiente
        public double PrX, PrY, PrZ; //posição na câmera e projeção
        public int Color; //cor neste ponto
        public int Color_Orig; //cor original antes de qualquer comparação
        public int ShadowColor; //para iluminação por estrela secundária
        public int ShadowColorOriginal;
        public int AtmColor; //cor no ponto n atmosfera
        public float Atm_dist = 1;//distância da superfície onde começa a aparecer a atmosfera
        public float Fog_dist = 1;//distância da superfície onde está 100% concentrado o efeito de neblina
        public float ViewRange = 1;//distância da superfície onde é mostrado o objeto com 20% de resolução
        public float AtmAlt = 1;//altitude da atmosfera (escala)
        public float SrfAlt = 1;//altitude da cidade mais alta (escala)
        public float AtmDens = 1;//ciriação e utilização de variável para defenir a densidade da atmosfera

        //Este bloco de dados é diferente para cada câmera!
        public DataList Dt = new DataList();
        public DataListF Idt = new DataListF();

        public Point3D(int Val)
        {
            Id = Val;
        }

        /// <summary>
        /// A zero vector is left as it is instead of dividing by zero.
        /// </summary>
        public void NormalizeVect()
        {
            float Total = (float)System.Math.Sqrt(dX * dX + dY * dY + dZ * dZ);
            if (Total > 0)
            {
                dX /= Total; dY /= Total; dZ /= Total;
            }
        }

        public void Vect(Vector Vec)
        {
            dX = Vec.dX;
            dY = Vec.dY;
            dZ = Vec.dZ;
        }
        /// <summary>
        /// Accumulates vectors, for example to average normals. Call NormalizeVect afterwards.
        /// </summary>
        public void SumVect(Vector Vec)
        {
            dX += Vec.dX;
            dY += Vec.dY;
            dZ += Vec.dZ;
        }

        //Soma duas cores preservando o valor relativo de cada uma em relação a Soma dos valores dos componentes das cores
        public void SumColF(int Cols, float p1)
        {
            if (!Single.IsNaN(p1))
            {
                Color A, B;
                float p2;
                int N1, N2, N3, N4;
                A = System.Drawing.Color.FromArgb(Color);
                B = System.Drawing.Color.FromArgb(Cols);

                p2 = 1 - p1;
                N1 = (int)(A.A * p1 + B.A * p2);
                N2 = (int)(A.R * p1 + B.R * p2);
                N3 = (int)(A.G * p1 + B.G * p2);
                N4 = (int)(A.B * p1 + B.B * p2);
                if (N1 > 255) N1 = 255;
                if (N2 > 255) N2 = 255;
                if (N3 > 255) N3 = 255;
                if (N4 > 255) N4 = 255;

                Color = System.Drawing.Color.FromArgb((N1), (N2), (N3), (N4)).ToArgb();
            }
        }
        //Soma a luminosidade e o valor RGB de duas cores -nao mantem a matriz de cor -nao mantem a cor relativa
        public void SumColL(int Cols, float Val)
        {
            if (!Single.IsNaN(Val))
            {
                Color A, B;
                float R, R2;
                int N1, N2, N3;

                // Cubing makes small shadows weak: Val 0.5 becomes 0.125. Values above 1 are
                // capped, so 1 means fully dark.
                Val = (float)Math.Pow(Val, 3);
                if (Val > 1) Val = 1;

                //Shadow = 1 -> Mesh totalmente Escuro!
                A = System.Drawing.Color.FromArgb(Color);
                B = System.Drawing.Color.FromArgb(Cols);

                R = (A.R + A.G + A.B) / 765.0f;
                R2 = (B.R + B.G + B.B) / 765.0f;

                // The 0.001 keeps the divisors above 0 when a colour is black and Val is 0.
                R = (0.001f + R * (1 - Val) + Val);
                R2 = (0.001f + R2 * (1 - Val) + Val);

                // Dividing by both brightnesses makes up for the channel product below, which dims
                // the result. The factor (1-Val) makes Val 1 give black.
                R = 1 / R * (1 / R2) * 255.0f * (1 - Val);

                N1 = (int)(B.R / 255.0f * (A.R / 255.0f) * R);
                N2 = (int)(B.G / 255.0f * (A.G / 255.0f) * R);
                N3 = (int)(B.B / 255.0f * (A.B / 255.0f) * R);

                if (N1 > 255) N1 = 255;
                if (N2 > 255) N2 = 255;
                if (N3 > 255) N3 = 255;

                // The original alpha of Color is kept.
                Color = System.Drawing.Color.FromArgb(A.A, (N1), (N2), (N3)).ToArgb();
            }
        }
    }
}
