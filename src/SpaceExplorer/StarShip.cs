/*
 * Holds the data for bodies in the scene: module-based ships and an asteroid that carry their own
 * position, velocity, acceleration and axis frame Trn_e, plus plain settings objects for rings,
 * atmosphere and surface features that StarShip modules hold references to. Bodies are built
 * through GenerateModule, which stores each module's radii and offset relative to the body and
 * widens the ExtRad and IntRad bounds. Each step, CalculateShip or CalculateInert passes the rates
 * Gx, Gy, Gz to the Trn_e turn methods, integrates acceleration into velocity and position, clears
 * acceleration and hands the new position to Trn_e.RestaurarEixos. Actualize then reads Trn_e to
 * place every module, so modules follow the body only after it runs on the updated frame.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System;

namespace SpaceExplorer
{
    /// <summary>
    /// Growable list of TModule records; unlike StarShip it keeps no position, motion or frame of
    /// its own.
    /// </summary>
    class TStarShip
    {
        /// <summary>
        /// Only the first M_Count slots are filled; the array starts at one slot and grows ten
        /// slots at a time.
        /// </summary>
        public TModule[] Modules;
        public bool Spec = false;
        public float MGx, MGy, MGz;
        public float MaxV;
        public double Mass;
        public double AccX, AccY, AccZ;
        /// <summary>
        /// Number of modules added so far, which is also the index of the next free slot.
        /// </summary>
        public int M_Count = 0;

        /// <summary>
        /// Appends one module at index M_Count. The first call allocates one slot; when the array
        /// is full it is copied into one ten slots longer. For example, the second call sees
        /// M_Count 1 equal to Length 1 and grows the array to 11.
        /// </summary>
        public void GenerateModule(float X, float Y, float Z, float Rx, float Ry, float Rz, int h, float c)
        {
            if (Modules == null)
            {
                Modules = new TModule[1];
                Modules[M_Count] = new TModule();
            }
            else if (M_Count == Modules.Length)
            {
                TModule[] mod = Modules;
                Modules = new TModule[Modules.Length + 10];
                for (int i = 0; i < mod.Length; i++)
                    Modules[i] = mod[i];
            }

            Modules[M_Count] = new TModule();
            // Radii Rx, Ry, Rz and the offset X, Y, Z are stored as given; the offset is relative
            // to the owning ship.
            Modules[M_Count].h = h;
            Modules[M_Count].c = c;
            Modules[M_Count].RadiX = Rx;
            Modules[M_Count].RadiY = Ry;
            Modules[M_Count].RadiZ = Rz;
            Modules[M_Count].RX = X;
            Modules[M_Count].RY = Y;
            Modules[M_Count].RZ = Z;

            M_Count++;

        }
    }

    /// <summary>
    /// Settings for a ring system; RingColor grows by one entry on each GenerateColor call.
    /// </summary>
    class Rings
    {
        public bool Exist = false;
        public Color[] RingColor;
        public float RingRange1;
        public float RingRange2;
        public float Gruix = 30;
        public bool Invert=false;
        public bool ViewAsteroids0 = false;
        public bool ViewAsteroids1 = false;
        public int Layers;
        public double PX;
        public double PY;
        public double PZ;
        public double aX;
        public double aY;
        public double aZ;
        /// <summary>
        /// Appends a colour by copying into an array one longer and writing the new colour last, so
        /// two calls give [first, second]. Each call copies every earlier entry.
        /// </summary>
        public void GenerateColor(Color Cl)
        {
            if (RingColor == null) RingColor = new Color[1];
            else
            {
                Color[] Cl0 = RingColor;
                RingColor = new Color[RingColor.Length + 1];
                for (int i = 0; i < Cl0.Length; i++)
                    RingColor[i] = Cl0[i];
            }
            RingColor[RingColor.Length-1] = Cl;
        }
    }

    /// <summary>
    /// Plain atmosphere and cloud settings with defaults and no behaviour of their own.
    /// </summary>
    class Atmosphere
    {
        public bool Exist = false;
        public Color AtmColor;
        /// <summary>
        /// StarShip.GenerateModule adds this range to the outer bound ExtRad.
        /// </summary>
        public float AtmRange;
        public float ViewRange;
        public float RelGeis;
        public float DenGeis;
        public float FacGeis;
        public bool Geiser = false;
        public float IntAt = 1;
        public bool Cloudy = false;
        public bool CloudStrings = false;
        public bool UnderCloudSpace = false;
        public float CloudView = 1.0f;
        public float CloudAura = 500.0f;
        public float AltCloud = 5000;
        public float InitialCloud = 0;
        public float LowCloud = 5000;
        public float DenCloud = 4;
        public float RelCloud = 5000;
        public float RelCloud1 = 5000;
        public float FacCloud = 0.4f;
        public float HorFacX = 0.4f;
        public float HorFacY = 0.4f;
        public float HorFacZ = 0.4f;
        public Color ColC = Color.White;
        public Color ColL = Color.Brown;
        public Color ColV1 = Color.White;
        public Color ColV2 = Color.White;
        public Color ColV3 = Color.White;
        public Color Crepuscule = Color.FromArgb(255, 242, 45, 3);
    }


    /// <summary>
    /// Records craters and volcanoes as five parallel lists, where index i in Lat1, Lon1, Rad1,
    /// Alt1 and Prf1 describes one feature, plus a 201 by 201 grid that InsertCraters fills with
    /// feature indices.
    /// </summary>
    class SurfaceFeatures
    {
        /// <summary>
        /// GenerateCrater and GenerateVolcano always append to all five lists together;
        /// InsertCraters reads Lat1, Lon1 and Rad1 by the same index i and relies on that
        /// alignment.
        /// </summary>
        public DataListF Lat1 = new DataListF();
        public DataListF Lon1 = new DataListF();
        public DataListF Alt1 = new DataListF();
        public DataListF Rad1 = new DataListF();
        public DataListF Prf1 = new DataListF();
        /// <summary>
        /// StarShip.GenerateModule uses Rel1 as the margin added to and taken from the module
        /// radii, and adds it again to ExtRad.
        /// </summary>
        public float Rel1 = 0;
        public float Rel2 = 0;
        public float RelCan = 0;
        public float DenCan = 1.0f;
        public float FacCan = 0.4f;
        public float SeaLev = 0;
        public float InitialHeight = 0f;
        public bool sea = false;
        public bool coast = false;
        public bool canyons = false;
        public Color ColS = Color.Blue;
        public Color ColL = Color.Brown;
        public Color ColM = Color.White;
        public Color ColV1 = Color.White;
        public Color ColV2 = Color.White;
        public Color ColV3 = Color.White;
        public float spec = 1f;
        public float spec0 = 1f;
        public float spec1 = 1f;
        public float spec2 = 1f;
        public float spec3 = 1f;
        public float spec4 = 1f;

        /// <summary>
        /// Cell [lat, lon] lists the indices of features that cover it; cells stay null until a
        /// feature reaches them. With 201 cells per side, values in -1..1 map to 0..200 through (1
        /// + v) * 100.
        /// </summary>
        public DataList[,] MallFeat = new DataList[201,201];

        /// <summary>
        /// Records a feature only when the absolute value of Log is below 0.4; other calls add
        /// nothing. It differs from GenerateVolcano only in the 0.3 written to Prf1 instead of 1.
        /// </summary>
        public void GenerateCrater(float Lat, float Log, float Rad, float Prof)
        {
            if (System.Math.Abs(Log) < 0.4)
            {
                Lat1.GenerateDT(Lat);
                Lon1.GenerateDT(Log);
                Rad1.GenerateDT(Rad);
                Alt1.GenerateDT(Prof);
                Prf1.GenerateDT(0.3f);
            }
        }

        public void GenerateVolcano(float Lat, float Log, float Rad, float Prof)
        {
            if (System.Math.Abs(Log) < 0.4)
            {
                Lat1.GenerateDT(Lat);
                Lon1.GenerateDT(Log);
                Rad1.GenerateDT(Rad);
                Alt1.GenerateDT(Prof);
                Prf1.GenerateDT(1f);
            }
        }


        /// <summary>
        /// For each feature i, maps latitude and longitude to a cell by (1 + v) * 100 truncated
        /// toward zero and the radius to cells by Rad * 201, then adds i to every cell of a square
        /// of side 2 * Rad0 + 1. Example: Lat 0.5, Lon -0.2, Rad 0.01 gives Lat0 150, Lon0 80, Rad0
        /// 2, so cells 148..152 by 78..82 each receive i.
        /// </summary>
        public void InsertCraters()
        {
            for (int i = 0; i < Lat1.List.Length; i++)
            {
                int Lat0 = (int)((1f + Lat1.List[i]) * 100f);
                int Lon0 = (int)((1f + Lon1.List[i]) * 100f);
                int Rad0 = (int)(Rad1.List[i] * MallFeat.GetLength(0));
                for (int d = -Rad0; d <= Rad0; d++)
                    for (int d0 = -Rad0; d0 <= Rad0; d0++)
                    {
                        int Lat = Lat0 + d;
                        int Lon = Lon0 + d0;
                        // An index past either edge is moved by one grid width to the opposite
                        // side, so Lat0 199 with d 2 gives 201, which becomes 0.
                        if (Lat > MallFeat.GetLength(0) - 1) Lat -= MallFeat.GetLength(0);
                        if (Lon > MallFeat.GetLength(0) - 1) Lon -= MallFeat.GetLength(0);
                        if (Lat < 0) Lat += MallFeat.GetLength(0);
                        if (Lon < 0) Lon += MallFeat.GetLength(0);

                        // Cells are allocated lazily on first use, so untouched cells stay null
                        // for readers of MallFeat.
                        if (MallFeat[Lat, Lon] == null) MallFeat[Lat, Lon] = new DataList();
                        MallFeat[Lat, Lon].GenerateDT(i);
                    }
            }
        }
    }

    /// <summary>
    /// Single-module body with its own frame Trn_e; it uses the same turn-and-integrate step as
    /// StarShip but has one ModuleAster and no thrust or damping.
    /// </summary>
    class Asteroid
    {
        public double X = 0;
        public double Y = 0;
        public double Z = 0;
        public double VX = 0;
        public double VY = 0;
        public double VZ = 0;
        public double AX = 0;
        public double AY = 0;
        public double AZ = 0;
        public double dX = 0;
        public double dY = 0;
        public double dZ = 0;
        public float Gx = 0;
        public float Gy = 0;
        public float Gz = 0;
        /// <summary>
        /// One ModuleAster, replaced by each GenerateModule call and given a back-reference to this
        /// asteroid.
        /// </summary>
        public ModuleAster Modules;
        public bool Spec = false;
        public double Mass;
        public double AccX, AccY, AccZ;
        /// <summary>
        /// Bounds widened by GenerateModule; ExtRad only grows, and IntRad 0 means not yet set.
        /// </summary>
        public double ExtRad = 0;
        public double IntRad = 0;
        public Axis Trn_e = new Axis();

        /// <summary>
        /// Does nothing until GenerateModule has run. Otherwise it copies the three axis vectors of
        /// Trn_e into the module frame, places the module at the centre of Trn_e plus its offset
        /// along those axes, moves the module frame centre there and calls Initialize with the
        /// given arguments.
        /// </summary>
        public void Actualize(int ActualizeVal, double dx, double dy, double dz, double dax, double day, double daz)
        {

            if (Modules != null)
            {

                Modules.Trn.DAX = Trn_e.DAX;
                Modules.Trn.DAY = Trn_e.DAY;
                Modules.Trn.DAZ = Trn_e.DAZ;
                Modules.Trn.DBX = Trn_e.DBX;
                Modules.Trn.DBY = Trn_e.DBY;
                Modules.Trn.DBZ = Trn_e.DBZ;
                Modules.Trn.DCX = Trn_e.DCX;
                Modules.Trn.DCY = Trn_e.DCY;
                Modules.Trn.DCZ = Trn_e.DCZ;
                // World position = centre + RX * A + RY * B + RZ * C, where A, B and C are the
                // axis vectors. With identity axes, centre (100, 0, 0) and offset (0, 5, 0), the
                // module lands at (100, 5, 0).
                Modules.X = Trn_e.CX + Trn_e.DAX * Modules.RX + Trn_e.DBX * Modules.RY + Trn_e.DCX * Modules.RZ;
                Modules.Y = Trn_e.CY + Trn_e.DAY * Modules.RX + Trn_e.DBY * Modules.RY + Trn_e.DCY * Modules.RZ;
                Modules.Z = Trn_e.CZ + Trn_e.DAZ * Modules.RX + Trn_e.DBZ * Modules.RY + Trn_e.DCZ * Modules.RZ;
                Modules.Trn.CX = Modules.X;
                Modules.Trn.CY = Modules.Y;
                Modules.Trn.CZ = Modules.Z;

                Modules.Initialize(ActualizeVal, dx, dy, dz, dax, day, daz);

            }

        }

        /// <summary>
        /// maxR and minR are the largest and smallest radius widened by a fixed margin of 10; radii
        /// 50, 60, 40 give maxR 70 and minR 30.
        /// </summary>
        public void GenerateModule(double X, double Y, double Z, double Rx, double Ry, double Rz, int h, float c,bool relief)
        {
            Modules = new ModuleAster();
            Modules.Ship = this;
            Modules.rh = h;
            Modules.c = c;
            Modules.RadiX = Rx;
            Modules.RadiY = Ry;
            Modules.RadiZ = Rz;
            Modules.RX = X;
            Modules.RY = Y;
            Modules.RZ = Z;
            Modules.Relief = relief;

            double val = 10;

            Modules.maxR = Rx + val;
            Modules.minR = Rx - val;
            if (Modules.maxR < Ry + val) Modules.maxR = Ry + val;
            if (Modules.maxR < Rz + val) Modules.maxR = Rz + val;
            if (Modules.minR > Ry - val) Modules.minR = Ry - val;
            if (Modules.minR > Rz - val) Modules.minR = Rz - val;

            // MaxR is the largest absolute component of the offset rather than its length; offset
            // (3, -8, 5) gives 8.
            double MaxR=0;
            if (System.Math.Abs(X) > System.Math.Abs(Y)) MaxR = System.Math.Abs(X);
            else MaxR = System.Math.Abs(Y);
            if (MaxR < System.Math.Abs(Z)) MaxR = System.Math.Abs(Z);


            // With offset (3, -8, 5) and maxR 70, ExtRad becomes at least 88, and on the first
            // call IntRad becomes 78.
            if (ExtRad < MaxR + 10 + Modules.maxR) ExtRad = MaxR + 10 + Modules.maxR;
            if (IntRad > MaxR + Modules.maxR | IntRad==0) IntRad = MaxR + Modules.maxR;

        }

        /// <summary>
        /// Adds spin from an impact. It takes the unit vector from S to Mp, keeps only the part of
        /// d perpendicular to it, and crosses that part with the unit vector to get the turning
        /// axis D. Mp must differ from S, because their distance dm divides the offset. If d is
        /// parallel to the offset, D stays zero and no spin is added.
        /// </summary>
        public void ImpactRot(float dx, float dy, float dz, float Sx, float Sy, float Sz, float Mpx, float Mpy, float Mpz, float Mg, float RbFac)
        {
            float xm, ym, zm, dm, dpv, dpx, dpy, dpz, devM, devX, devY, devZ, mX, mY, mZ;
            Vector D = new Vector();
            Vector v0 = new Vector();
            Vector v1 = new Vector();
            Vector v2 = new Vector();
            xm = Mpx - Sx;
            ym = Mpy - Sy;
            zm = Mpz - Sz;
            dm = (float)System.Math.Sqrt(xm * xm + ym * ym + zm * zm);
            xm /= dm;
            ym /= dm;
            zm /= dm;
            dpv = dx * xm + dy * ym + dz * zm;
            v1.dX = dx - dpv * xm;
            v1.dY = dy - dpv * ym;
            v1.dZ = dz - dpv * zm;
            v2.dX = xm;
            v2.dY = ym;
            v2.dZ = zm;
            mX = v1.dY * v2.dZ - v1.dZ * v2.dY;
            mY = v1.dZ * v2.dX - v1.dX * v2.dZ;
            mZ = v1.dX * v2.dY - v1.dY * v2.dX;
            devM = (float)System.Convert.ToSingle(System.Math.Sqrt(mX * mX + mY * mY + mZ * mZ));
            // The zero guard keeps the division finite, leaving a zero vector as zero.
            if (devM == 0) devM = 1;
            mX /= devM;
            mY /= devM;
            mZ /= devM;
            D.dX = mX;
            D.dY = mY;
            D.dZ = mZ;

            // The strength falls with distance and with RbFac; Mg 2, dm 4 and RbFac 0.5 give 1.
            Mg /= dm * RbFac;

            // Each of the three blocks crosses one body axis with D, normalises the result and
            // projects it onto the other two axes. The two projections, times Mg, go into the
            // rates for those axis pairs: the A block feeds Gx and Gy, the B block Gx and Gz, and
            // the C block Gy and Gz.
            v1.dX = Trn_e.DAX; v1.dY = Trn_e.DAY; v1.dZ = Trn_e.DAZ;
            v2.dX = D.dX; v2.dY = D.dY; v2.dZ = D.dZ;
            mX = v1.dY * v2.dZ - v1.dZ * v2.dY;
            mY = v1.dZ * v2.dX - v1.dX * v2.dZ;
            mZ = v1.dX * v2.dY - v1.dY * v2.dX;
            devM = (float)System.Convert.ToSingle(System.Math.Sqrt(mX * mX + mY * mY + mZ * mZ));
            if (devM == 0) devM = 1;
            mX /= devM;
            mY /= devM;
            mZ /= devM;
            devX = mX * Trn_e.DBX + mY * Trn_e.DBY + mZ * Trn_e.DBZ;
            devY = mX * Trn_e.DCX + mY * Trn_e.DCY + mZ * Trn_e.DCZ;
            Gx += (float)devX * Mg;
            Gy += (float)devY * Mg;

            v1.dX = Trn_e.DBX; v1.dY = Trn_e.DBY; v1.dZ = Trn_e.DBZ;
            v2.dX = D.dX; v2.dY = D.dY; v2.dZ = D.dZ;
            mX = v1.dY * v2.dZ - v1.dZ * v2.dY;
            mY = v1.dZ * v2.dX - v1.dX * v2.dZ;
            mZ = v1.dX * v2.dY - v1.dY * v2.dX;
            devM = (float)System.Convert.ToSingle(System.Math.Sqrt(mX * mX + mY * mY + mZ * mZ));
            if (devM == 0) devM = 1;
            mX /= devM;
            mY /= devM;
            mZ /= devM;
            devX = mX * Trn_e.DAX + mY * Trn_e.DAY + mZ * Trn_e.DAZ;
            devY = mX * Trn_e.DCX + mY * Trn_e.DCY + mZ * Trn_e.DCZ;
            Gx += (float)devX * Mg;
            Gz += (float)devY * Mg;

            v1.dX = Trn_e.DCX; v1.dY = Trn_e.DCY; v1.dZ = Trn_e.DCZ;
            v2.dX = D.dX; v2.dY = D.dY; v2.dZ = D.dZ;
            mX = v1.dY * v2.dZ - v1.dZ * v2.dY;
            mY = v1.dZ * v2.dX - v1.dX * v2.dZ;
            mZ = v1.dX * v2.dY - v1.dY * v2.dX;
            devM = (float)System.Convert.ToSingle(System.Math.Sqrt(mX * mX + mY * mY + mZ * mZ));
            if (devM == 0) devM = 1;
            mX /= devM;
            mY /= devM;
            mZ /= devM;
            devX = mX * Trn_e.DAX + mY * Trn_e.DAY + mZ * Trn_e.DAZ;
            devY = mX * Trn_e.DBX + mY * Trn_e.DBY + mZ * Trn_e.DBZ;
            Gy += (float)devX * Mg;
            Gz += (float)devY * Mg;

        }

        /// <summary>
        /// One unscaled step: the rates go to the Trn_e turn methods, A is added to V and V to the
        /// position, then A is cleared, so accelerations must be added again before each call. V =
        /// (1, 0, 0), A = (0.5, 0, 0) and X = 10 give V 1.5 and X 11.5. Rates are never damped
        /// here.
        /// </summary>
        public void CalculateInert()
        {

            Trn_e.GIRxy(Gx);
            Trn_e.GIRxz(Gy);
            Trn_e.GIRyz(Gz);

            VX += (AX);
            VY += (AY);
            VZ += (AZ);

            X = X + (VX);
            Y = Y + (VY);
            Z = Z + (VZ);

            AX = 0.0f;
            AY = 0.0f;
            AZ = 0.0f;

            Trn_e.RestaurarEixos(X, Y, Z);

        }



    }

    /// <summary>
    /// Multi-module body whose modules can hold SurfaceFeatures, Atmosphere and Rings references;
    /// it adds thrust along its own axes, rate damping and optional steering toward oX, oY, oZ.
    /// </summary>
    class StarShip
    {
        public Module[] Modules;
        public bool Spec = false;
        public Axis Trn_e = new Axis();
        public int M_Count = 0;
        /// <summary>
        /// When true, CalculateShip also asks Trn_e.CalculateOb for turn requests and a target
        /// speed.
        /// </summary>
        public bool Pilot = true;
        public double X = 0;
        public double Y = 0;
        public double Z = 0;
        public double VX = 0;
        public double VY = 0;
        public double VZ = 0;
        public double AX = 0;
        public double AY = 0;
        public double AZ = 0;
        public double vv = 0;
        public double dX = 0;
        public double dY = 0;
        public double dZ = 0;
        /// <summary>
        /// Point passed to Trn_e.CalculateOb by CalculateShip while Pilot is true.
        /// </summary>
        public double oX = 0;
        public double oY = 0;
        public double oZ = 0;
        public double Temp = 1.0f;
        /// <summary>
        /// Rates handed each step to GIRxy, GIRxz and GIRyz; ImpactRot and steering add to them,
        /// and CalculateShip damps them toward zero.
        /// </summary>
        public float Gx = 0;
        public float Gy = 0;
        public float Gz = 0;
        /// <summary>
        /// Target velocity in body axes that CalculateShip thrusts toward. RealVx is refreshed from
        /// CalculateOb while Pilot is true; RealVy and RealVz are not changed in this class.
        /// </summary>
        public double RealVx = 0;
        public double RealVy = 0;
        public double RealVz = 0;
        /// <summary>
        /// Per-axis damping steps and steering limits. CalculateShip divides by MGx and MGy under a
        /// square root, so both must be positive there.
        /// </summary>
        public float MGx, MGy, MGz;
        public float MaxV;
        /// <summary>
        /// Divides AccX, AccY and AccZ to give the available acceleration per axis, so it must be
        /// nonzero.
        /// </summary>
        public double Mass;
        public double AccX, AccY, AccZ;
        public double ExtRad = 0;
        public double IntRad = 0;


        /// <summary>
        /// For each of the first M_Count modules, copies the frame and places the module at its
        /// offset as Asteroid.Actualize does, then calls Initialize. The first module, when not
        /// Projected, also gets A_Initialize with Update forced to true.
        /// </summary>
        public void Actualize(int ActualizeVal, bool Update, double dx, double dy, double dz, double dax, double day, double daz)
        {

            if (Modules != null)
                for (int i = 0; i < M_Count; i++)
                {
                    Modules[i].Trn.DAX = Trn_e.DAX;
                    Modules[i].Trn.DAY = Trn_e.DAY;
                    Modules[i].Trn.DAZ = Trn_e.DAZ;
                    Modules[i].Trn.DBX = Trn_e.DBX;
                    Modules[i].Trn.DBY = Trn_e.DBY;
                    Modules[i].Trn.DBZ = Trn_e.DBZ;
                    Modules[i].Trn.DCX = Trn_e.DCX;
                    Modules[i].Trn.DCY = Trn_e.DCY;
                    Modules[i].Trn.DCZ = Trn_e.DCZ;
                    Modules[i].X = Trn_e.CX + Trn_e.DAX * Modules[i].RX + Trn_e.DBX * Modules[i].RY + Trn_e.DCX * Modules[i].RZ;
                    Modules[i].Y = Trn_e.CY + Trn_e.DAY * Modules[i].RX + Trn_e.DBY * Modules[i].RY + Trn_e.DCY * Modules[i].RZ;
                    Modules[i].Z = Trn_e.CZ + Trn_e.DAZ * Modules[i].RX + Trn_e.DBZ * Modules[i].RY + Trn_e.DCZ * Modules[i].RZ;
                    Modules[i].Trn.CX = Modules[i].X;
                    Modules[i].Trn.CY = Modules[i].Y;
                    Modules[i].Trn.CZ = Modules[i].Z;

                    Modules[i].Initialize(ActualizeVal, Update,dx, dy, dz, dax, day, daz);
                    if (!Modules[i].Projected & i == 0) Modules[i].A_Initialize(ActualizeVal, true, dx, dy, dz, dax, day, daz);
                }

            if (ActualizeVal > 30) ActualizeVal = -1;

        }

        /// <summary>
        /// Grows the array like TStarShip.GenerateModule, then stores the back-reference, radii,
        /// offset and the given Sf, At and Rg objects, which are shared by reference. Sf and At
        /// must not be null, since Rel1 and AtmRange are read.
        /// </summary>
        public void GenerateModule(double X, double Y, double Z, double Rx, double Ry, double Rz, int h, float c, SurfaceFeatures Sf, Atmosphere At, Rings Rg, bool Projected, bool Relief, bool Star)
        {
            if (Modules == null)
            {
                Modules = new Module[1];
                Modules[M_Count] = new Module();
            }
            else if (M_Count == Modules.Length)
            {
                Module[] mod = Modules;
                Modules = new Module[Modules.Length + 10];
                for (int i = 0; i < mod.Length; i++)
                    Modules[i] = mod[i];
            }

            Modules[M_Count] = new Module();
            Modules[M_Count].Ship = this;
            Modules[M_Count].rh = h;
            Modules[M_Count].c = c;
            Modules[M_Count].RadiX = Rx;
            Modules[M_Count].RadiY = Ry;
            Modules[M_Count].RadiZ = Rz;
            Modules[M_Count].RX = X;
            Modules[M_Count].RY = Y;
            Modules[M_Count].RZ = Z;
            Modules[M_Count].Surf = Sf;
            Modules[M_Count].Atmos = At;
            Modules[M_Count].Anell = Rg;
            Modules[M_Count].Projected = Projected;
            Modules[M_Count].Relief = Relief;
            Modules[M_Count].star = Star;

            // The radius margin here is the surface relief Rel1; radii 1000, 1000, 990 with Rel1
            // 20 give maxR 1020 and minR 970.
            double val = Sf.Rel1;

            Modules[M_Count].maxR = Rx + val;
            Modules[M_Count].minR = Rx - val;
            if (Modules[M_Count].maxR < Ry + val) Modules[M_Count].maxR = Ry + val;
            if (Modules[M_Count].maxR < Rz + val) Modules[M_Count].maxR = Rz + val;
            if (Modules[M_Count].minR > Ry - val) Modules[M_Count].minR = Ry - val;
            if (Modules[M_Count].minR > Rz - val) Modules[M_Count].minR = Rz - val;


            double MaxR = 0;
            if (Math.Abs(X) > Math.Abs(Y)) MaxR = Math.Abs(X);
            else MaxR = Math.Abs(Y);
            if (MaxR < Math.Abs(Z)) MaxR = Math.Abs(Z);


            // With a zero offset, maxR 1020, AtmRange 100 and Rel1 20, ExtRad becomes at least
            // 1140, and IntRad becomes 1020 when unset or larger.
            if (ExtRad < MaxR+At.AtmRange + Sf.Rel1 + Modules[M_Count].maxR) ExtRad = MaxR + At.AtmRange + Sf.Rel1 + Modules[M_Count].maxR;
            if (IntRad > MaxR + Modules[M_Count].maxR | IntRad == 0) IntRad = MaxR + Modules[M_Count].maxR;

            M_Count++;

        }

        /// <summary>
        /// Adds thrust along body axis A to the world acceleration, scaled by AccX / Mass and Pw.
        /// Pw is capped at 1 only from above; negative values reverse the thrust. AccX 200, Mass
        /// 100, Pw 0.5 and A = (1, 0, 0) add 1 to AX.
        /// </summary>
        public void AccelX(double Pw)
        {
            if (Pw > 1) Pw = 1;
            double acX = AccX / Mass;
            AX = AX + ((acX) * Pw) * Trn_e.DAX;
            AY = AY + ((acX) * Pw) * Trn_e.DAY;
            AZ = AZ + ((acX) * Pw) * Trn_e.DAZ;
        }
        /// <summary>
        /// Same as AccelX, but along axis B with AccY.
        /// </summary>
        public void AccelY(double Pw)
        {
            if (Pw > 1) Pw = 1;
            double acY = AccY / Mass;
            AX = AX + ((acY) * Pw) * Trn_e.DBX;
            AY = AY + ((acY) * Pw) * Trn_e.DBY;
            AZ = AZ + ((acY) * Pw) * Trn_e.DBZ;
        }
        /// <summary>
        /// Same as AccelX, but along axis C with AccZ.
        /// </summary>
        public void AccelZ(double Pw)
        {
            if (Pw > 1) Pw = 1;
            double acZ = AccZ / Mass;
            AX = AX + ((acZ) * Pw) * Trn_e.DCX;
            AY = AY + ((acZ) * Pw) * Trn_e.DCY;
            AZ = AZ + ((acZ) * Pw) * Trn_e.DCZ;
        }
        /// <summary>
        /// Returns the world velocity projected onto axes A, B and C by dot products; with identity
        /// axes, V = (3, 4, 0) gives [3, 4, 0].
        /// </summary>
        public float[] EvaluateDir()
        {
            float[] Vectms = new float[3];
            Vectms[0] = (float)(Trn_e.DAX * VX + Trn_e.DAY * VY + Trn_e.DAZ * VZ);
            Vectms[1] = (float)(Trn_e.DBX * VX + Trn_e.DBY * VY + Trn_e.DBZ * VZ);
            Vectms[2] = (float)(Trn_e.DCX * VX + Trn_e.DCY * VY + Trn_e.DCZ * VZ);
            return Vectms;
        }

        /// <summary>
        /// Same impact spin calculation as Asteroid.ImpactRot, applied to this ship's frame and
        /// rates.
        /// </summary>
        public void ImpactRot(float dx, float dy, float dz, float Sx, float Sy, float Sz, float Mpx, float Mpy, float Mpz, float Mg, float RbFac)
        {
            float xm, ym, zm, dm, dpv, dpx, dpy, dpz, devM, devX, devY, devZ, mX, mY, mZ;
            Vector D = new Vector();
            Vector v0 = new Vector();
            Vector v1 = new Vector();
            Vector v2 = new Vector();
            xm = Mpx - Sx;
            ym = Mpy - Sy;
            zm = Mpz - Sz;
            dm = (float)System.Math.Sqrt(xm * xm + ym * ym + zm * zm);
            xm /= dm;
            ym /= dm;
            zm /= dm;
            dpv = dx * xm + dy * ym + dz * zm;
            v1.dX = dx - dpv * xm;
            v1.dY = dy - dpv * ym;
            v1.dZ = dz - dpv * zm;
            v2.dX = xm;
            v2.dY = ym;
            v2.dZ = zm;
            mX = v1.dY * v2.dZ - v1.dZ * v2.dY;
            mY = v1.dZ * v2.dX - v1.dX * v2.dZ;
            mZ = v1.dX * v2.dY - v1.dY * v2.dX;
            devM = (float)System.Convert.ToSingle(System.Math.Sqrt(mX * mX + mY * mY + mZ * mZ));
            if (devM == 0) devM = 1;
            mX /= devM;
            mY /= devM;
            mZ /= devM;
            D.dX = mX;
            D.dY = mY;
            D.dZ = mZ;

            Mg /= dm * RbFac;

            v1.dX = Trn_e.DAX; v1.dY = Trn_e.DAY; v1.dZ = Trn_e.DAZ;
            v2.dX = D.dX; v2.dY = D.dY; v2.dZ = D.dZ;
            mX = v1.dY * v2.dZ - v1.dZ * v2.dY;
            mY = v1.dZ * v2.dX - v1.dX * v2.dZ;
            mZ = v1.dX * v2.dY - v1.dY * v2.dX;
            devM = (float)System.Convert.ToSingle(System.Math.Sqrt(mX * mX + mY * mY + mZ * mZ));
            if (devM == 0) devM = 1;
            mX /= devM;
            mY /= devM;
            mZ /= devM;
            devX = mX * Trn_e.DBX + mY * Trn_e.DBY + mZ * Trn_e.DBZ;
            devY = mX * Trn_e.DCX + mY * Trn_e.DCY + mZ * Trn_e.DCZ;
            Gx += (float)devX * Mg;
            Gy += (float)devY * Mg;

            v1.dX = Trn_e.DBX; v1.dY = Trn_e.DBY; v1.dZ = Trn_e.DBZ;
            v2.dX = D.dX; v2.dY = D.dY; v2.dZ = D.dZ;
            mX = v1.dY * v2.dZ - v1.dZ * v2.dY;
            mY = v1.dZ * v2.dX - v1.dX * v2.dZ;
            mZ = v1.dX * v2.dY - v1.dY * v2.dX;
            devM = (float)System.Convert.ToSingle(System.Math.Sqrt(mX * mX + mY * mY + mZ * mZ));
            if (devM == 0) devM = 1;
            mX /= devM;
            mY /= devM;
            mZ /= devM;
            devX = mX * Trn_e.DAX + mY * Trn_e.DAY + mZ * Trn_e.DAZ;
            devY = mX * Trn_e.DCX + mY * Trn_e.DCY + mZ * Trn_e.DCZ;
            Gx += (float)devX * Mg;
            Gz += (float)devY * Mg;

            v1.dX = Trn_e.DCX; v1.dY = Trn_e.DCY; v1.dZ = Trn_e.DCZ;
            v2.dX = D.dX; v2.dY = D.dY; v2.dZ = D.dZ;
            mX = v1.dY * v2.dZ - v1.dZ * v2.dY;
            mY = v1.dZ * v2.dX - v1.dX * v2.dZ;
            mZ = v1.dX * v2.dY - v1.dY * v2.dX;
            devM = (float)System.Convert.ToSingle(System.Math.Sqrt(mX * mX + mY * mY + mZ * mZ));
            if (devM == 0) devM = 1;
            mX /= devM;
            mY /= devM;
            mZ /= devM;
            devX = mX * Trn_e.DAX + mY * Trn_e.DAY + mZ * Trn_e.DAZ;
            devY = mX * Trn_e.DBX + mY * Trn_e.DBY + mZ * Trn_e.DBZ;
            Gy += (float)devX * Mg;
            Gz += (float)devY * Mg;

        }

        /// <summary>
        /// One step scaled by LastFrameRate, which must be nonzero: thrust toward the target
        /// velocity, optional steering, rate damping, the turn, then integration and clearing of
        /// the acceleration.
        /// </summary>
        public void CalculateShip(float LastFrameRate)
        {
            double dveX, dveY, dveZ, devM, dirX, dirY, dirZ;
            double marX, mbrX, marY, mbrY, marZ;
            float[] nveX = new float[4];
            float[] Vectms = new float[3];
            Vectms = EvaluateDir();
            // Velocity error in body axes is the current body-axis velocity minus RealV; devM is
            // its length, set to 1 when zero to keep the division finite.
            dveX = Vectms[0] - RealVx;
            dveY = Vectms[1] - RealVy;
            dveZ = Vectms[2] - RealVz;
            devM = (System.Math.Sqrt(dveX * dveX + dveY * dveY + dveZ * dveZ));
            if (devM == 0) devM = 1;

            dirX = 1;
            dirY = 1;
            dirZ = 1;

            // An axis gets full thrust unless its error is smaller than the acceleration it can
            // supply; then thrust scales by the ratio. AccX / Mass 2 and dveX 0.5 give dirX 0.25.
            if (System.Math.Abs(dveX) < AccX / Mass) dirX = System.Math.Abs(dveX) / (AccX / Mass);
            if (System.Math.Abs(dveY) < AccY / Mass) dirY = System.Math.Abs(dveY) / (AccY / Mass);
            if (System.Math.Abs(dveZ) < AccZ / Mass) dirZ = System.Math.Abs(dveZ) / (AccZ / Mass);

            // The thrust opposes the error and is split across the axes in proportion to the error
            // direction, so each Pw has magnitude at most 1.
            AccelX(-(dveX / devM) * dirX);
            AccelY(-(dveY / devM) * dirY);
            AccelZ(-(dveZ / devM) * dirZ);

            if (Pilot)
            {
                // CalculateOb returns four values: [3] becomes RealVx, and [1] and [2] are turn
                // requests for Gx and Gy.
                nveX = Trn_e.CalculateOb(oX, oY, oZ);
                RealVx = nveX[3] / 1f;
                marX = System.Math.Sqrt(MGy);
                mbrX = System.Math.Sqrt(MGx);
                marY = 50 * System.Math.Sqrt((double)0.0002 / MGx);
                mbrY = 50 * System.Math.Sqrt((double)0.0002 / MGy);

                // A request is reversed once the current rate already passes it divided by the
                // scale factor, then clamped to plus or minus MGy or MGx. With MGx 0.0002, marY is
                // 50; request 1 with Gx 0.03 exceeds 0.02, so it flips to -1 and is then clamped
                // to -MGy.
                if (Gx > nveX[1] / marY & nveX[1] > 0) nveX[1] *= -1;
                if (Gx < nveX[1] / marY & nveX[1] < 0) nveX[1] *= -1;
                if (Gy > nveX[2] / mbrY & nveX[2] > 0) nveX[2] *= -1;
                if (Gy < nveX[2] / mbrY & nveX[2] < 0) nveX[2] *= -1;
                if (nveX[1] > MGy) nveX[1] = MGy;
                if (nveX[2] > MGx) nveX[2] = MGx;
                if (nveX[1] < -MGy) nveX[1] = -MGy;
                if (nveX[2] < -MGx) nveX[2] = -MGx;

                Gx += nveX[1] * 10 / LastFrameRate;
                Gy += nveX[2] * 10 / LastFrameRate;
            }

            // Rates move toward zero by MG / LastFrameRate each step. Each tier 1, 10, 100 up to
            // 100000 then removes a further MG * tier / LastFrameRate while the rate is still
            // above MG * tier, so large rates decay much faster.
            if (Gx > 0) Gx -= MGx / LastFrameRate;
            if (Gx < 0) Gx += MGx / LastFrameRate;
            if (Gy > 0) Gy -= MGy / LastFrameRate;
            if (Gy < 0) Gy += MGy / LastFrameRate;
            if (Gz > 0) Gz -= MGz / LastFrameRate;
            if (Gz < 0) Gz += MGz / LastFrameRate;
            for (int i = 0; i < 6; i++)
            {
                float val = (float)System.Math.Pow(10, i);
                if (Gx > val * MGx) Gx -= MGx * val / LastFrameRate;
                if (Gx < -val * MGx) Gx += MGx * val / LastFrameRate;
                if (Gy > val * MGy) Gy -= MGy * val / LastFrameRate;
                if (Gy < -val * MGy) Gy += MGy * val / LastFrameRate;
                if (Gz > val * MGz) Gz -= MGz * val / LastFrameRate;
                if (Gz < -val * MGz) Gz += MGz * val / LastFrameRate;
            }
            // A rate within one damping step of zero snaps to zero instead of swinging around it.
            if (System.Math.Abs(Gx) < MGx / LastFrameRate) Gx = 0;
            if (System.Math.Abs(Gy) < MGy / LastFrameRate) Gy = 0;
            if (System.Math.Abs(Gz) < MGz / LastFrameRate) Gz = 0;

            Trn_e.GIRxy(Gx);
            Trn_e.GIRxz(Gy);
            Trn_e.GIRyz(Gz);

            Temp = LastFrameRate;
            // Velocity is updated first and the new velocity moves the position. With
            // LastFrameRate 50, AX 100, VX 0 and X 0, this gives VX 2 and X 0.04.
            VX += (AX / LastFrameRate);
            VY += (AY / LastFrameRate);
            VZ += (AZ / LastFrameRate);

            X = X + (VX / LastFrameRate);
            Y = Y + (VY / LastFrameRate);
            Z = Z + (VZ / LastFrameRate);

            // Clearing here makes each Accel call act for one step only.
            AX = 0.0f;
            AY = 0.0f;
            AZ = 0.0f;

            Trn_e.RestaurarEixos(X, Y, Z);

        }

        /// <summary>
        /// Unscaled step like Asteroid.CalculateInert, with no thrust, steering, damping or
        /// frame-rate scaling; the rates keep their values.
        /// </summary>
        public void CalculateInert()
        {

            Trn_e.GIRxy(Gx);
            Trn_e.GIRxz(Gy);
            Trn_e.GIRyz(Gz);

            VX += (AX);
            VY += (AY);
            VZ += (AZ);

            X = X + (VX);
            Y = Y + (VY);
            Z = Z + (VZ);

            AX = 0;
            AY = 0;
            AZ = 0;

            Trn_e.RestaurarEixos(X, Y, Z);

        }
    }
}
