/*
 * Builds and updates the vertex meshes for one celestial body, plus a five-by-five aura whose
 * shape and brightness follow the ship's velocity. The body mesh is one of three: a ring mesh, a
 * 3D octahedral mesh, or a projected near-view grid with atmosphere. Initialize and A_Initialize
 * fill PList and Aura with Point3D vertices placed from the centre X, Y, Z along the axes of an
 * Axis. HiperRadius or A_HiperRadius then pushes each vertex onto the surface and stores its
 * projection. Collision and Cloud compute a per-direction height from sums of sinusoids, SurfDist1
 * and AtmDist1 measure distances to the base surface and the atmosphere shell, and triangle
 * normals from GenerateNormals are summed into the vertices. The builders read Ship as a StarShip
 * and read the settings in Trn, Surf, Atmos and Anell, so these are set before calling.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing;

namespace SpaceExplorer
{
    /// <summary>
    /// Holds the shape parameters, generator settings and generated meshes of one body. Every field
    /// shown is public and is changed in place by the build methods, so callers read PList or Aura
    /// after calling Initialize or A_Initialize.
    /// </summary>
    class Module
    {

        // ***********************
        // * DECLARE VARIABLES   *
        // ***********************
        #region "Declare variables"

        public float c_ch = 0.2f;

        public double LFX = 0;
        public double LFY = 0;
        public double LFZ = 0;
        public double LFD = 0;
        public double LFX2 = 0;
        public double LFY2 = 0;
        public double LFZ2 = 0;
        public double LFD2 = 0;
        /// <summary>
        /// World-space centre of the body. Every generated vertex is offset from it, and every
        /// distance helper measures from it.
        /// </summary>
        public double X = 0;
        public double Y = 0;
        public double Z = 0;
        public double coX = 0;
        public double coY = 0;
        public double coZ = 0;
        /// <summary>
        /// A_Initialize and A_HiperRadius do nothing unless IntAt1 is positive, and the aura alpha
        /// grows with the square of IntAt1.
        /// </summary>
        public float IntAt1 = 0;
        public float IntAt2 = 0;
        /// <summary>
        /// These are thresholds on the difac detail factor. Collision adds finer octaves when difac
        /// is below pro2, more below pro1, coastal octaves below pro0, and allows a third coastal
        /// octave below pro. Cloud uses pro2 and pro1 the same way.
        /// </summary>
        public float pro1 = 0.7f;
        public float pro2 = 0.9f;
        public float pro0 = 0.5f;
        public float pro = 0.2f;

        /// <summary>
        /// Counter drifts by CounSum on each 2D rebuild, and CounSum flips sign once Counter passes
        /// half of maxR in either direction. Both feed into RadiX, RadiY and Surf.Rel1, so those
        /// change over time.
        /// </summary>
        public int Counter;
        public int CounSum;

        /// <summary>
        /// Upper bound for the random integer passed to each new Point3D. (int)(NextDouble() *
        /// StepsP) lands in 0 to StepsP − 1 for positive StepsP.
        /// </summary>
        public int StepsP;

        public int AtmColor = 0;

        /// <summary>
        /// Projected selects the 2D view grid instead of the 3D mesh and stops the sweep of c.
        /// Relief enables terrain heights and terrain colouring. star switches to star colouring
        /// and self-coloured shadows.
        /// </summary>
        public bool Projected = false;
        public bool Relief = false;
        public bool star = false;

        /// <summary>
        /// When Atmos.Cloudy is set, HiperRadius places vertices on the cloud layer unless
        /// UnderCloud is true, in which case it uses the ground.
        /// </summary>
        public bool UnderCloud = false;

        public Module()
        {
        }

        /// <summary>
        /// Read only as a StarShip, using its velocity VX, VY, VZ and its position X, Y, Z. Any
        /// other runtime type makes the casts throw InvalidCastException.
        /// </summary>
        public object Ship;

        /// <summary>
        /// Body frame. Its DA, DB and DC axes orient the 3D and ring meshes. CalculateOb supplies
        /// the four local values the height functions start from, and CalculateOb_Pr supplies the
        /// projected coordinates stored in PrX, PrY, PrZ.
        /// </summary>
        public Axis Trn = new Axis();
        /// <summary>
        /// When Anell.Exist is true, Initialize builds only the ring mesh. In that case Collision
        /// and Cloud return all-zero arrays, and SurfDist1 returns the plain distance to the
        /// centre.
        /// </summary>
        public Rings Anell = new Rings();
        public DataList DtLi = new DataList();
        public DataList DtCo1 = new DataList();
        public DataList DtCo2 = new DataList();

        /// <summary>
        /// Atmosphere settings (range, colours, cloud and geyser parameters), read by Initialize,
        /// HiperRadius, Cloud and AtmDist1.
        /// </summary>
        public Atmosphere Atmos = new Atmosphere();
        /// <summary>
        /// Terrain settings read by Collision and HiperRadius: relief amplitudes Rel1 and Rel2, sea
        /// level, colour bands with their specular values, canyons, and the MallFeat grid of
        /// localised features.
        /// </summary>
        public SurfaceFeatures Surf = new SurfaceFeatures();

        /// <summary>
        /// h is the mesh resolution. It sets the row count of the 3D and ring meshes and both sides
        /// of the 2D grid. rh replaces h only in the test that decides whether the 2D grid is
        /// rebuilt.
        /// </summary>
        public int h;
        public int rh;
        /// <summary>
        /// Exponent of the norm that shapes the base surface. At 2 the surface is an ellipsoid,
        /// larger values flatten it towards a box, and values below 1 pinch it towards the axes.
        /// </summary>
        public float c;

        public double RX;
        public double RY;
        public double RZ;
        /// <summary>
        /// maxR bounds the Counter drift in the 2D rebuild and is the radius A_Collision uses for
        /// aura vertices.
        /// </summary>
        public double maxR;
        public double minR;

        /// <summary>
        /// Semi-axes of the base surface. RadiX and RadiY are divided by RadiZ before the norm and
        /// multiplied back per axis afterwards, so RadiZ must be non-zero.
        /// </summary>
        public double RadiX;
        public double RadiY;
        public double RadiZ;

        /// <summary>
        /// Mesh rebuilt by Initialize as an array of rows. In the 3D mesh the row lengths differ
        /// (4, 4, 8, 12, 8, 4, 4 for h = 7). Rows hold Anell.Layers vertices for rings and h
        /// vertices for the 2D grid.
        /// </summary>
        public Point3D[][] PList;

        /// <summary>
        /// Five rows of five vertices each, built by A_Initialize.
        /// </summary>
        public Point3D[][] Aura;

        /// <summary>
        /// Rebuilds Aura when Update is set and IntAt1 is positive. Row J sits at polar angle J·π/8
        /// and holds five points 72° apart, weighted on Trn2 axes derived from the negated ship
        /// velocity. A_HiperRadius then colours and moves each vertex, and finally triangle normals
        /// are summed into the vertices.
        /// </summary>
        public void A_Initialize(int ActualizeVal, bool Update, double dx, double dy, double dz, double dax, double day, double daz)
        {
            #region "Special Atmospheric Effects: Auras, Hiper Radius"

            if (Update)
            {
                if (IntAt1 > 0)
                {
                    // The cast throws InvalidCastException if Ship holds anything other than a
                    // StarShip.
                    StarShip sh = ((StarShip)Ship);

                    int j = 5;
                    int J = 5;

                    // Like the 2D rebuild, this widens RadiX and RadiY by twice CounSum on every
                    // call, so building the aura changes the body radii as a side effect.
                    RadiX += CounSum * 2;
                    RadiY += CounSum * 2;


                    // J is reused below as the row loop variable, so Aura always has five rows of
                    // j = 5 points.
                    Aura = new Point3D[J][];

                    Vector v = new Vector();

                    Axis Trn2 = new Axis();

                    // DA is the negated ship velocity, not normalized. DB and DC are built by
                    // swapping and negating DA's components, and the three go through
                    // RestaurarEixos before the rows use them.
                    Trn2.DAX = -(float)sh.VX;
                    Trn2.DAY = -(float)sh.VY;
                    Trn2.DAZ = -(float)sh.VZ;

                    Trn2.DBX = -Trn2.DAY;
                    Trn2.DBY = Trn2.DAX;
                    Trn2.DBZ = Trn2.DAZ;
                    Trn2.DCX = Trn2.DAX;
                    Trn2.DCY = Trn2.DAZ;
                    Trn2.DCZ = Trn2.DAY;

                    Trn2.RestaurarEixos(0, 0, 0);

                    double rx = 0, ry = 0, rz = 0;

                    for (J = 0; J < Aura.Length; J++)
                    {
                        Aura[J] = new Point3D[j];

                        // fac is 0 for rows 0 to 2 and rises to 0.05 and 0.3 for rows 3 and 4.
                        // fac2 = (int)(49·(1 − fac)) therefore gives 49, 49, 49, 46 and 34, which
                        // A_HiperRadius divides by 49 as its brightness input.
                        float fac = (float)J / ((float)(Aura.Length - 1)) - 0.7f;

                        if (fac < 0)
                        {
                            fac = 0;

                        }

                        int fac2 = (int)(49 * (1f - fac));
                        // a2 = J·π/8 runs from 0 to π/2. Row 0 collapses to a single point at rx =
                        // −1, and row 4 is a unit ring at rx = 0.
                        double a2 = ((double)J / ((float)(Aura.Length - 1) * 2)) * Math.PI;

                        for (int i = 0; i < j; i++)
                        {
                            // i·0.4π spaces the five points 72° apart, so the ring closes after i
                            // = 4.
                            double ang2 = (i / 2.5) * Math.PI;


                            rz = Math.Sin(ang2) * Math.Abs(Math.Sin(a2));
                            ry = Math.Cos(ang2) * Math.Abs(Math.Sin(a2));
                            rx = -Math.Cos(a2);

                            // Each vertex starts offset from the centre along the Trn2 axes, with
                            // an opaque black shadow colour and Horizon 0, before A_HiperRadius
                            // colours, moves and projects it.
                            Aura[J][i] = new Point3D(0);

                            Aura[J][i].X = X + (Trn2.DAX * rx + Trn2.DBX * ry + Trn2.DCX * rz);
                            Aura[J][i].Y = Y + (Trn2.DAY * rx + Trn2.DBY * ry + Trn2.DCY * rz);
                            Aura[J][i].Z = Z + (Trn2.DAZ * rx + Trn2.DBZ * ry + Trn2.DCZ * rz);

                            Aura[J][i].ShadowColorOriginal = System.Drawing.Color.FromArgb(255, 0, 0, 0).ToArgb();

                            Aura[J][i].Horizon = 0;

                            A_HiperRadius(J, i, rx, ry, rz, fac2);

                        }

                    }

                    // Four bands of five quads each. Every quad gives two triangles, and i3 wraps
                    // index 5 back to 0 so the last quad joins the first point. Each triangle
                    // normal is added to its three vertices, so a vertex ends up with the sum of
                    // all adjacent triangle normals.
                    for (J = 0; J < Aura.Length - 1; J++)
                    {
                        for (int i = 0; i < j; i++)
                        {
                            int i3 = i + 1;

                            if (i3 > 4) { i3 = 0; }

                            Point3D p1 = Aura[J][i3];
                            Point3D p2 = Aura[J + 1][i];
                            Point3D p3 = Aura[J][i];

                            v = GenerateNormals(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);

                            Aura[J][i3].SumVect(v);
                            Aura[J + 1][i].SumVect(v);
                            Aura[J][i].SumVect(v);

                            p1 = Aura[J + 1][i3];
                            p2 = Aura[J + 1][i];
                            p3 = Aura[J][i3];

                            v = GenerateNormals(p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z, p1.X, p1.Y, p1.Z);

                            Aura[J + 1][i3].SumVect(v);
                            Aura[J + 1][i].SumVect(v);
                            Aura[J][i3].SumVect(v);

                        }

                    }

                    for (J = 0; J < Aura.Length; J++)
                    {
                        for (int i = 0; i < Aura[J].GetLength(0); i++)
                        {
                            Aura[J][i].Color_Orig = Aura[J][i].Color;
                        }

                    }



                }

            }

            #endregion

        }

        /// <summary>
        /// Colours aura vertex Aura[i][i2] from the ship's speed and pos, moves it with
        /// A_Collision, and stores its projection. The Ship cast runs before the IntAt1 check, so a
        /// non-StarShip Ship throws even when nothing else would happen.
        /// </summary>
        public void A_HiperRadius(int i,int i2, double rx, double ry, double rz, float pos)
        {
            #region "Special Atmospheric Effects: Auras, Hiper Radius"

            StarShip sh = ((StarShip)Ship);

            if (IntAt1 > 0)
            {

                float[] col = A_Collision(Aura[i][i2].X, Aura[i][i2].Y, Aura[i][i2].Z);

                int a = 255;

                float vel = (float)Math.Sqrt(sh.VX * sh.VX + sh.VY * sh.VY + sh.VZ * sh.VZ);

                // fator = (pos/49)^5, with negative pos clamped to 0 first. pos 49 gives 1, 46
                // gives about 0.73 and 34 gives about 0.16, so the two outer rows are much
                // fainter.
                float fator = pos / 49f;

                if (fator < 0) { fator = 0; }

                fator = (float)Math.Pow(fator, 5);

                if (double.IsNaN(fator)) { fator = 0; }

                // Alpha a = fator·255·IntAt1²·speed/1500, clamped to 0..255. For example, fator 1,
                // IntAt1 1 and speed 750 give 127. The colour is ARGB(a/2, a, a/2, a/5), so alpha
                // is half the red channel.
                a = (int)(fator * 255 * Math.Pow(IntAt1, 2) * vel / 1500);

                if (a > 255) { a = 255; }

                if (a < 0) { a = 0; }

                Aura[i][i2].Color = System.Drawing.Color.FromArgb(a / 2, a, a / 2, a / 5).ToArgb();
                Aura[i][i2].Color_Orig = System.Drawing.Color.FromArgb(a / 2, a, a / 2, a / 5).ToArgb();

                // The vertex moves toward the centre by col[3] along the unit vector col[0..2].
                // When the vertex sits on the centre, all four values are 0 and it stays put.
                Aura[i][i2].X += col[3] * col[0];
                Aura[i][i2].Y += col[3] * col[1];
                Aura[i][i2].Z += col[3] * col[2];

                double[] rpos;

                // Projection runs after the move so that PrX, PrY and PrZ match the final
                // position.
                rpos = Trn.CalculateOb_Pr(Aura[i][i2].X, Aura[i][i2].Y, Aura[i][i2].Z);

                Aura[i][i2].PrX = rpos[0];
                Aura[i][i2].PrY = rpos[1];
                Aura[i][i2].PrZ = rpos[2];

            }

            #endregion

        }

        /// <summary>
        /// Returns five floats. Entries 0 to 2 are the unit vector from (oX, oY, oZ) toward the
        /// centre. Entry 3 is postn[3] minus maxR times the length of CalculateOb's first three
        /// components. Entry 4 stays 0. When the point equals the centre, every entry stays 0.
        /// </summary>
        public float[] A_Collision(double oX, double oY, double oZ)
        {
            float[] rt = new float[5];

            rt[0] = (float)(X - oX);
            rt[1] = (float)(Y - oY);
            rt[2] = (float)(Z - oZ);

            float dist = (float)Math.Sqrt(rt[0] * rt[0] + rt[1] * rt[1] + rt[2] * rt[2]);

            if (dist > 0)
            {
                rt[0] /= dist;
                rt[1] /= dist;
                rt[2] /= dist;

                float[] postn = Trn.CalculateOb(oX, oY, oZ);

                float d1 = postn[0];
                float d2 = postn[1];
                float d3 = postn[2];

                // Hiperradius

                postn[0] *= (float)maxR;
                postn[1] *= (float)maxR;
                postn[2] *= (float)maxR;

                dist = (float)Math.Sqrt(postn[0] * postn[0] + postn[1] * postn[1] + postn[2] * postn[2]);

                if (dist == 0) { dist = 1; }

                rt[3] = postn[3] - dist;


            }

            return rt;

        }

        #endregion


        /// <summary>
        /// Rebuilds PList for the current mode, then snapshots colours. The mode is the ring mesh
        /// when Anell.Exist, the 3D octahedral mesh when not Projected, and otherwise the 2D view
        /// grid. dx, dy, dz is the viewer position, which the 2D grid uses to size and orient
        /// itself. Ring and 2D rebuilds run only when ActualizeVal is 0 or the resolution is below
        /// 30; the 3D rebuild runs whenever Update is set.
        /// </summary>
        public void Initialize(int ActualizeVal, bool Update, double dx, double dy, double dz, double dax, double day, double daz)
        {

            if (!Projected)
            {
                // Outside projected mode, c moves by c_ch on each call, and c_ch flips sign once c
                // leaves 0.5..10. Because the check comes after the step, c can overshoot by one
                // step: from 9.9 with step 0.2 it reaches 10.1, the step becomes −0.2, and the
                // next call gives 9.9.
                c += (c_ch);
                if (c > 10 | c < 0.5) { c_ch = -c_ch; };
            }

            #region "Planetary Surface"

            // A new default-seeded Random is created per call, so the integers handed to new
            // Point3D vertices differ between rebuilds.
            System.Random rnd = new System.Random();

            StarShip sh = ((StarShip)Ship);

            double rx, ry, rz;

            double a, b;

            int w2;

            rx = 0;
            ry = 0;
            rz = 0;

            a = 0;
            b = 0;

            // w2 is the middle row index of the 3D mesh: (int)(h/2 − 0.5) gives 3 for h = 7. It is
            // forced to at least 1 so that the later division by w2 stays finite.
            w2 = (int)(h / 2f - .5f);

            if (w2 == 0) { w2 = 1; }


            if (Anell.Exist)
            {
                #region "Rings"

                // Rings are rebuilt only when ActualizeVal is 0 or h is below 30; otherwise the
                // previous PList is kept. Rows are angles around the body and columns are the
                // Anell.Layers radial layers.
                if (ActualizeVal == 0 | h < 30)
                {

                    PList = new Point3D[h][];

                    Axis Trn2 = new Axis();
                    if (Anell.Exist)
                    {
                        for (int y = 0; y < h; y++)
                        {
                            PList[y] = new Point3D[Anell.Layers];

                            for (int o = 0; o < Anell.Layers; o++)
                            {
                                // The angle is y/(h − 1)·2π, so the first and last rows coincide
                                // and close the ring. h must be at least 2 for the angle to be
                                // finite.
                                double cos = Math.Cos((float)y / (float)(h - 1) * Math.PI * 2);
                                double sin = -Math.Sin((float)y / (float)(h - 1) * Math.PI * 2);

                                // rad moves linearly from RingRange2 at layer 0 to RingRange1 at
                                // the last layer. With 5 layers, layer 1 gets 0.25·RingRange1 +
                                // 0.75·RingRange2.
                                float fac = (float)o / (float)(Anell.Layers - 1);

                                float rad = fac * Anell.RingRange1 + (1f - fac) * Anell.RingRange2;

                                rx = cos * rad;
                                ry = sin * rad;

                                PList[y][o] = new Point3D((int)(rnd.NextDouble() * StepsP));

                                // rz is still 0 in this branch, so only the DA and DC axes
                                // contribute and the ring lies in their plane.
                                PList[y][o].X = X + (Trn.DAX * rx + Trn.DCX * ry + Trn.DBX * rz);
                                PList[y][o].Y = Y + (Trn.DAY * rx + Trn.DCY * ry + Trn.DBY * rz);
                                PList[y][o].Z = Z + (Trn.DAZ * rx + Trn.DCZ * ry + Trn.DBZ * rz);

                                PList[y][o].Ring = true;

                                PList[y][o].Color = Anell.RingColor[o].ToArgb();
                                PList[y][o].Color_Orig = Anell.RingColor[o].ToArgb();

                                // A star's rings use their own colour as shadow colour; other
                                // bodies use opaque black.
                                if (star)
                                {
                                    PList[y][o].ShadowColorOriginal = PList[y][o].Color;
                                }
                                else PList[y][o].ShadowColorOriginal = System.Drawing.Color.FromArgb(255, 0, 0, 0).ToArgb();


                                // The innermost and outermost layers get all-zero colours and
                                // Horizon 1, so the mesh edges carry zero alpha.
                                if (o == 0 | o == Anell.Layers - 1)
                                {
                                    PList[y][o].Color = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
                                    PList[y][o].Color_Orig = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
                                    PList[y][o].ShadowColorOriginal = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();

                                    PList[y][o].Horizon = 1;
                                }

                            }

                        }

                        // Projection runs in a separate pass after every ring position is set.
                        for (int y = 0; y < h; y++)
                        {
                            for (int o = 0; o < Anell.Layers; o++)
                            {
                                double[] postn;

                                postn = Trn.CalculateOb_Pr(PList[y][o].X, PList[y][o].Y, PList[y][o].Z);

                                PList[y][o].PrX = postn[0];
                                PList[y][o].PrY = postn[1];
                                PList[y][o].PrZ = postn[2];

                            }


                        }

                        // Ring vertices get no triangle normals. Instead, each quad corner's
                        // vector is set to the unit direction from the vertex toward the ship, so
                        // it follows the ship's position. Neighbouring quads overwrite shared
                        // corners with the same value, and row h − 1 and the last layer are
                        // reached only as the +1 corners.
                        for (int y = 0; y < h - 1; y++)
                        {
                            for (int o = 0; o < Anell.Layers - 1; o++)
                            {

                                Point3D p1 = PList[y][o + 1];
                                Point3D p2 = PList[y + 1][o];
                                Point3D p3 = PList[y][o];

                                PList[y][o].dX = -(float)(PList[y][o].X - ((StarShip)Ship).X);
                                PList[y][o].dY = -(float)(PList[y][o].Y - ((StarShip)Ship).Y);
                                PList[y][o].dZ = -(float)(PList[y][o].Z - ((StarShip)Ship).Z);
                                PList[y][o].NormalizeVect();

                                PList[y + 1][o].dX = -(float)(PList[y + 1][o].X - ((StarShip)Ship).X);
                                PList[y + 1][o].dY = -(float)(PList[y + 1][o].Y - ((StarShip)Ship).Y);
                                PList[y + 1][o].dZ = -(float)(PList[y + 1][o].Z - ((StarShip)Ship).Z);
                                PList[y + 1][o].NormalizeVect();

                                PList[y][o + 1].dX = -(float)(PList[y][o + 1].X - ((StarShip)Ship).X);
                                PList[y][o + 1].dY = -(float)(PList[y][o + 1].Y - ((StarShip)Ship).Y);
                                PList[y][o + 1].dZ = -(float)(PList[y][o + 1].Z - ((StarShip)Ship).Z);
                                PList[y][o + 1].NormalizeVect();

                                p1 = PList[y + 1][o + 1];
                                p2 = PList[y + 1][o];
                                p3 = PList[y][o + 1];

                                PList[y + 1][o + 1].dX = -(float)(PList[y + 1][o + 1].X - ((StarShip)Ship).X);
                                PList[y + 1][o + 1].dY = -(float)(PList[y + 1][o + 1].Y - ((StarShip)Ship).Y);
                                PList[y + 1][o + 1].dZ = -(float)(PList[y + 1][o + 1].Z - ((StarShip)Ship).Z);
                                PList[y + 1][o + 1].NormalizeVect();

                            }

                        }


                    }

                }

                #endregion


            }
            else
            {
                // 3D mesh, rebuilt on every Update. It has h rows, each a square ring around the
                // DA axis scaled by 1 − |i1|. HiperRadius then sets each vertex's final radius
                // from the terrain.
                if (!Projected)
                {

                    #region "3D"

                    if (Update)
                    {
                        PList = new Point3D[h][];

                        for (int y = 0; y < h; y++)
                        {


                            // i1 = y − w2 is the signed row offset from the middle, and w1 = w2 −
                            // |i1| is the number of points per square side. For h = 7 the rows
                            // give w1 = 0 (forced to 1), 1, 2, 3, 2, 1, 0 (forced to 1), so the
                            // row lengths are 4, 4, 8, 12, 8, 4, 4.
                            double i1 = (y - w2);

                            int w1 = (int)(w2 - Math.Abs(i1));

                            if (w1 == 0) { w1 = 1; }

                            // After the division, i1 runs from −1 at the first row to +1 at the
                            // last for odd h, and it becomes the DA-axis coordinate. cl = 1 − |i1|
                            // shrinks the square to a point at both poles, so each pole row holds
                            // four coincident vertices.
                            i1 /= w2;

                            int N = w1 * 4;

                            if (N == 0) { N = 1; }

                            PList[y] = new Point3D[N];

                            for (int n = 0; n < 4; n++)
                            {

                                for (int i2 = 0; i2 < w1; i2++)
                                {

                                    int i3 = n * w1 + i2;

                                    double cl = 1 - Math.Abs(i1);

                                    rx = i1;
                                    // The four sides walk the square perimeter (a, b) without
                                    // repeating corners: side 0 at a = 1 with b rising from −1,
                                    // side 1 at b = 1 with a falling from 1, side 2 at a = −1 with
                                    // b falling, side 3 at b = −1 with a rising. i3 = n·w1 + i2 is
                                    // the vertex's slot in the row.
                                    if (n == 0) //Pz
                                    {
                                        a = 1;
                                        b = -1 + 2 * ((float)i2 / w1);
                                    }
                                    if (n == 1) //Nx
                                    {
                                        a = 1 - 2 * ((float)i2 / w1);
                                        b = 1;
                                    }
                                    if (n == 2) //Nz
                                    {

                                        a = -1;
                                        b = 1 - 2 * ((float)i2 / w1);
                                    }
                                    if (n == 3) //Px
                                    {

                                        a = -1 + 2 * ((float)i2 / w1);
                                        b = -1;
                                    }

                                    // When c is 2 or less, the square is turned by 45° (0.7071 is
                                    // cos 45°), so its corners lie on the diagonals. When c is
                                    // above 2 it stays axis-aligned.
                                    if (c > 2)
                                    {

                                        ry = a * cl;
                                        rz = b * cl;

                                    }
                                    else
                                    {
                                        ry = (a * 0.7071 * cl - b * 0.7071 * cl);
                                        rz = (a * 0.7071 * cl + b * 0.7071 * cl);
                                    }

                                    // rx and ry are stretched by RadiX/RadiZ and RadiY/RadiZ so
                                    // that the starting vertices follow the body's proportions
                                    // before HiperRadius moves them.
                                    rx *= (RadiX / RadiZ);
                                    ry *= (RadiY / RadiZ);

                                    PList[y][i3] = new Point3D((int)(rnd.NextDouble() * StepsP));

                                    PList[y][i3].X = X + (Trn.DAX * rx + Trn.DBX * ry + Trn.DCX * rz);
                                    PList[y][i3].Y = Y + (Trn.DAY * rx + Trn.DBY * ry + Trn.DCY * rz);
                                    PList[y][i3].Z = Z + (Trn.DAZ * rx + Trn.DBZ * ry + Trn.DCZ * rz);

                                    // difac 0 passes every difac test in Collision, and Atm 0
                                    // enables relief, so 3D vertices get the full terrain.
                                    HiperRadius(0, PList[y][i3], 0);

                                    // The star shadow colour is copied from the colour HiperRadius
                                    // has just set, so this must follow that call.
                                    if (star)
                                    {
                                        PList[y][i3].ShadowColorOriginal = PList[y][i3].Color;
                                    }
                                    else
                                    {
                                        PList[y][i3].ShadowColorOriginal = System.Drawing.Color.FromArgb(255, 0, 0, 0).ToArgb();

                                    }


                                }

                            }

                            w2 = (int)(h / 2f - .5f);

                            if (w2 == 0) { w2 = 1; }
                        }

                        // Upper-half normals. Rows 0 to w2 − 1 are each stitched to the longer row
                        // below them (y + 1). Here w1 is not forced to 1, so row 0 with w1 = 0
                        // takes the pole-fan branch.
                        for (int y = 0; y < w2; y++)
                        {
                            double i1 = (y - w2);

                            int w1 = (int)(w2 - Math.Abs(i1));

                            // Pole fan: vertex 0 of the pole row is joined to consecutive pairs of
                            // the four vertices of the next row, with index 4 wrapping back to 0.
                            if (w1 == 0)
                            {

                                int t3 = 0;
                                int t4 = y + 1;

                                for (int n = 0; n < 4; n++)
                                {
                                    t3 = n; // x

                                    int t5 = t3 + 1;

                                    if (t5 == 4) { t5 = 0; }

                                    Point3D p1 = PList[y][0];
                                    Point3D p2 = PList[t4][t3];
                                    Point3D p3 = PList[t4][t5];

                                    Vector v = GenerateNormals(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);

                                    PList[y][0].SumVect(v);
                                    PList[t4][t3].SumVect(v);
                                    PList[t4][t5].SumVect(v);

                                }
                            }
                            else
                            {

                                // This band lies between a row with w1 points per side and the
                                // next row with w1 + 1 per side. t3 walks the shorter row and t4
                                // the longer one, both advancing one point per step within side n.
                                for (int n = 0; n < 4; n++)
                                {
                                    for (int i2 = 0; i2 < w1; i2++)
                                    {
                                        int t3;
                                        int t4;
                                        int t6;

                                        // At the start of each side, an extra corner triangle uses
                                        // the longer row's extra point so the band has no gap.
                                        // Indices equal to the row length wrap to 0.
                                        if (i2 == 0)
                                        {
                                            t3 = n * w1;
                                            t4 = n * (w1 + 1) + i2;

                                            int t5 = y + 1;

                                            int i3 = t3 + 1;
                                            int i4 = t4 + 1;

                                            if (i3 == PList[y].Length) { i3 = 0; }
                                            if (i4 == PList[t5].Length) { i4 = 0; }


                                            Point3D p1 = PList[y][t3];
                                            Point3D p2 = PList[t5][t4];
                                            Point3D p3 = PList[t5][i4];

                                            Vector v = GenerateNormals(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);

                                            PList[y][t3].SumVect(v);
                                            PList[t5][t4].SumVect(v);
                                            PList[t5][i4].SumVect(v);

                                        }

                                        // Each step gives two triangles: (y, t3), (y+1, t4+1), (y,
                                        // t3+1), then (y, t3+1), (y+1, t4+1), (y+1, t4+2). i8 is
                                        // wrapped by subtracting the row length.
                                        t3 = n * w1 + i2;
                                        t4 = n * (w1 + 1) + i2;
                                        t6 = (y + 1);

                                        int i6 = t3 + 1;
                                        int i7 = t4 + 1;
                                        int i8 = t4 + 2;

                                        if (i6 == PList[y].Length) { i6 = 0; }
                                        if (i7 == PList[t6].Length) { i7 = 0; }
                                        if (i8 >= PList[t6].Length) { i8 = i8 - PList[t6].Length; }

                                        Point3D p4 = PList[y][t3];
                                        Point3D p5 = PList[t6][i7];
                                        Point3D p6 = PList[y][i6];

                                        Vector v1 = GenerateNormals(p4.X, p4.Y, p4.Z, p5.X, p5.Y, p5.Z, p6.X, p6.Y, p6.Z);

                                        PList[y][t3].SumVect(v1);
                                        PList[t6][i7].SumVect(v1);
                                        PList[y][i6].SumVect(v1);

                                        p4 = PList[y][i6];
                                        p5 = PList[t6][i7];
                                        p6 = PList[t6][i8];

                                        Vector v2 = GenerateNormals(p4.X, p4.Y, p4.Z, p5.X, p5.Y, p5.Z, p6.X, p6.Y, p6.Z);

                                        PList[y][i6].SumVect(v2);
                                        PList[t6][i7].SumVect(v2);
                                        PList[t6][i8].SumVect(v2);

                                    }
                                }


                            }

                        }

                        // The lower half mirrors the upper: the shorter row is now y and the
                        // longer is y − 1. The last two arguments of each GenerateNormals call are
                        // swapped to keep the winding consistent with the upper half, now that the
                        // neighbour row lies on the other side.
                        for (int y = w2 + 1; y < h; y++)
                        {
                            double i1 = (y - w2);

                            int w1 = (int)(w2 - Math.Abs(i1));

                            // For odd h the last row has w1 = 0 and fans from its vertex 0 into
                            // row y − 1.
                            if (w1 == 0)
                            {

                                int t3 = 0;
                                int t4 = y - 1;

                                for (int n = 0; n < 4; n++)
                                {
                                    t3 = n; // x

                                    int t5 = t3 + 1;

                                    if (t5 == 4) { t5 = 0; }

                                    Point3D p1 = PList[y][0];
                                    Point3D p2 = PList[t4][t3];
                                    Point3D p3 = PList[t4][t5];

                                    Vector v = GenerateNormals(p1.X, p1.Y, p1.Z, p3.X, p3.Y, p3.Z, p2.X, p2.Y, p2.Z);

                                    PList[y][0].SumVect(v);
                                    PList[t4][t3].SumVect(v);
                                    PList[t4][t5].SumVect(v);

                                }
                            }
                            else
                            {

                                for (int n = 0; n < 4; n++)
                                {
                                    for (int i2 = 0; i2 < w1; i2++)
                                    {
                                        int t3;
                                        int t4;
                                        int t6;

                                        if (i2 == 0)
                                        {
                                            t3 = n * w1;
                                            t4 = n * (w1 + 1) + i2;

                                            int t5 = y - 1;

                                            int i3 = t3 + 1;
                                            int i4 = t4 + 1;

                                            if (i3 == PList[y].Length) { i3 = 0; }
                                            if (i4 == PList[t5].Length) { i4 = 0; }


                                            Point3D p1 = PList[y][t3];
                                            Point3D p2 = PList[t5][t4];
                                            Point3D p3 = PList[t5][i4];

                                            Vector v = GenerateNormals(p1.X, p1.Y, p1.Z, p3.X, p3.Y, p3.Z, p2.X, p2.Y, p2.Z);

                                            PList[y][t3].SumVect(v);
                                            PList[t5][t4].SumVect(v);
                                            PList[t5][i4].SumVect(v);

                                        }

                                        t3 = n * w1 + i2;
                                        t4 = n * (w1 + 1) + i2;
                                        t6 = (y - 1);

                                        int i6 = t3 + 1;
                                        int i7 = t4 + 1;
                                        int i8 = t4 + 2;

                                        if (i6 == PList[y].Length) { i6 = 0; }
                                        if (i7 == PList[t6].Length) { i7 = 0; }
                                        if (i8 >= PList[t6].Length) { i8 = i8 - PList[t6].Length; }

                                        Point3D p4 = PList[y][t3];
                                        Point3D p5 = PList[t6][i7];
                                        Point3D p6 = PList[y][i6];

                                        Vector v1 = GenerateNormals(p4.X, p4.Y, p4.Z, p6.X, p6.Y, p6.Z, p5.X, p5.Y, p5.Z);

                                        PList[y][t3].SumVect(v1);
                                        PList[t6][i7].SumVect(v1);
                                        PList[y][i6].SumVect(v1);

                                        p4 = PList[y][i6];
                                        p5 = PList[t6][i7];
                                        p6 = PList[t6][i8];

                                        Vector v2 = GenerateNormals(p4.X, p4.Y, p4.Z, p6.X, p6.Y, p6.Z, p5.X, p5.Y, p5.Z);

                                        PList[y][i6].SumVect(v2);
                                        PList[t6][i7].SumVect(v2);
                                        PList[t6][i8].SumVect(v2);

                                    }
                                }

                            }

                        }

                    }
                    #endregion

                }
                else
                {


                    #region "2D"

                    // 2D view grid: h × h vertices over a cap of the body facing the viewer at
                    // (dx, dy, dz). minRad is the mean of the three semi-axes.
                    double Rad = RadiX + RadiY + RadiZ;
                    double minRad = Rad / 3;

                    if (ActualizeVal == 0 | rh < 30)
                    {
                        // Counter grows by CounSum until it passes maxR/2, then CounSum turns
                        // negative, so Counter swings between about −maxR/2 and maxR/2. Surf.Rel1
                        // accumulates Counter, and RadiX and RadiY move by 2·CounSum on each
                        // rebuild.
                        Counter += CounSum;

                        if (Counter > maxR / 2) { CounSum = -Math.Abs(CounSum); }

                        if (Counter < -maxR / 2) { CounSum = Math.Abs(CounSum); }

                        Surf.Rel1 += Counter;

                        RadiX += CounSum * 2;
                        RadiY += CounSum * 2;

                        PList = new Point3D[h][];

                        // LF is the viewer's height above the base surface, taken from SurfDist1
                        // without relief.
                        double LF = SurfDist1(dx, dy, dz, 0);

                        Axis Trn2 = new Axis();

                        double s1 = 0;

                        s1 = Math.Pow(LF / (maxR * 2), .05);
                        if (s1 > 1) { s1 = 1; };

                        s1 = maxR / Rad * (2 * s1 + 10 * (1 - s1));

                        // DA is the vector from the viewer to the centre, not normalized. The grid
                        // centre uses rx = −1, which places it on the viewer's side of the body
                        // along DA.
                        Trn2.DAX = (float)(X - dx);
                        Trn2.DAY = (float)(Y - dy);
                        Trn2.DAZ = (float)(Z - dz);

                        // fa = 1 − (minRad/(minRad + LF))^10 turns distance into a detail factor:
                        // 0 on the surface, near 1 far away. For minRad 1000 and LF 100, a1 is
                        // about 0.386 and fa about 0.614. That is below pro2 and pro1 but not
                        // pro0, so Collision adds the first two extra octave groups but not the
                        // coastal ones.
                        double a1 = minRad / (minRad + LF);
                        a1 = Math.Pow(a1, 10);
                        double fa = 1 - a1;


                        float radius = (float)minRad;

                        // a1 is recomputed as radius/(radius + LF + padding), where the padding
                        // grows with body size: 35000 to 45000 up to 365000, 75000 to 90000 up to
                        // 2000000, 150000 to 200000 up to 4000000, and 250000 to 300000 above.
                        // Within each range the padding is blended by the earlier a1, so closer
                        // views get the larger padding.
                        if (radius > 4000000)
                        {
                            a1 = radius / (radius + (LF + (1 - a1) * 250000 + a1 * 300000));
                        }
                        else
                        {
                            if (radius > 2000000)
                            {
                                a1 = radius / (radius + (LF + (1 - a1) * 150000 + a1 * 200000));

                            }
                            else
                            {
                                if (radius > 365000)
                                {
                                    a1 = radius / (radius + (LF + (1 - a1) * 75000 + a1 * 90000));

                                }
                                else
                                {
                                    a1 = radius / (radius + (LF + (1 - a1) * 35000 + a1 * 45000));

                                }

                            }
                        }

                        // a1^(1 + a1)·π is the angle cut from π. The grid spans π − a1, so a far
                        // viewer (a1 near 0) gets about a hemisphere and a near viewer a smaller
                        // cap.
                        a1 = Math.Pow(a1, 1 + a1);

                        a1 *= Math.PI;

                        // DB and DC are filled by swapping and negating DA's components, then all
                        // three are passed through RestaurarEixos.
                        Trn2.DBX = -Trn2.DAY;
                        Trn2.DBY = Trn2.DAX;
                        Trn2.DBZ = Trn2.DAZ;
                        Trn2.DCX = Trn2.DAX;
                        Trn2.DCY = Trn2.DAZ;
                        Trn2.DCZ = Trn2.DAY;

                        Trn2.RestaurarEixos(0, 0, 0);

                        for (int y = 0; y < h; y++)
                        {
                            PList[y] = new Point3D[h];

                            for (int o = 0; o < h; o++)
                            {
                                // Border vertices are set up only when there is an atmosphere.
                                // Without one, every vertex, edges included, takes the inner
                                // branch.
                                if ((y == 0 | o == 0 | y == h - 1 | o == h - 1) & Atmos.Exist)
                                {

                                    // (a, b) is the vertex's offset from the grid centre. It
                                    // becomes a direction (sin, cos) and a square radius sc =
                                    // max(|a|, |b|)/(h/2), which maps the grid's square rings onto
                                    // circles. On the diagonal a == b, sc gets an extra half cell.
                                    // A zero offset uses length 1 to avoid dividing by zero.
                                    a = (y - (h / 2));
                                    b = (o - (h / 2));
                                    double cos = Math.Sqrt(a * a + b * b);
                                    if (cos == 0) { cos = 1; }

                                    double sin = a / cos;
                                    cos = b / cos;

                                    double sc = Math.Abs(a / (h / 2));
                                    double sd = Math.Abs(b / (h / 2));

                                    if (sd > sc) { sc = sd; }

                                    if (a == b) { sc = (Math.Abs(b) + .5) / ((float)h / 2); }

                                    // On the border, sc is raised to the power 4/(1 + 3·fa), which
                                    // ranges from 4 up close down to 1 far away. The spherical
                                    // position is then blended with a second position bx, by, bz
                                    // spanning two thirds of π − a1, weighted by sc and 0.77·(1 −
                                    // sc).
                                    sin *= Math.Pow(sc, (4d / (1 + fa * 3)));
                                    cos *= Math.Pow(sc, (4d / (1 + fa * 3)));

                                    double ag2 = Math.PI - a1;
                                    double ag1 = (Math.PI - a1) / 2f;

                                    // sin·ag1 and cos·ag1 are two angles of up to half the span.
                                    // The resulting (rx, ry, rz) is a unit vector and equals (−1,
                                    // 0, 0) at the grid centre.
                                    rz = -Math.Sin(sin * ag1) * Math.Cos(cos * ag1);
                                    rx = -Math.Cos(sin * ag1) * Math.Cos(cos * ag1);
                                    ry = -Math.Sin(cos * ag1);

                                    ag2 = (Math.PI - a1) / 3;
                                    ag1 = ag2 * 2;

                                    double bz = -Math.Sin(-ag2 + (double)y / (double)h * ag1) * Math.Cos(-ag2 + (double)o / (double)h * ag1);
                                    double bx = -Math.Cos(-ag2 + (double)y / (double)h * ag1) * Math.Cos(-ag2 + (double)o / (double)h * ag1);
                                    double by = -Math.Sin(-ag2 + (double)o / (double)h * ag1);

                                    rx = rx * sc + bx * 0.77 * (1 - sc);
                                    ry = ry * sc + by * 0.77 * (1 - sc);
                                    rz = rz * sc + bz * 0.77 * (1 - sc);



                                    PList[y][o] = new Point3D((int)(rnd.NextDouble() * StepsP));

                                    PList[y][o].X = X + (Trn2.DAX * rx + Trn2.DBX * ry + Trn2.DCX * rz);
                                    PList[y][o].Y = Y + (Trn2.DAY * rx + Trn2.DBY * ry + Trn2.DCY * rz);
                                    PList[y][o].Z = Z + (Trn2.DAZ * rx + Trn2.DBZ * ry + Trn2.DCZ * rz);

                                    if (star)
                                    {
                                        PList[y][o].ShadowColorOriginal = PList[y][o].Color;
                                    }
                                    else PList[y][o].ShadowColorOriginal = System.Drawing.Color.FromArgb(255, 0, 0, 0).ToArgb();

                                    // With t1 = 2 the loop runs once, for i = 1. A border vertex
                                    // that also lies on row or column 1 or h − 2 gets Horizon
                                    // 0.01; other border vertices keep the Horizon they started
                                    // with.
                                    float t1 = 2;

                                    for (int i = 1; i < t1; i++)
                                    {
                                        if ((y == i | y == h - 1 - i | o == i | o == h - 1 - i) & PList[y][o].Horizon == 0 & Atmos.Exist)
                                        {
                                            if (i == t1 - 1)
                                            {
                                                PList[y][o].Horizon = 0.01f;

                                            }
                                            else
                                            {
                                                PList[y][o].Horizon = (float)Math.Pow((t1 - i) / (t1 * 2), .65);

                                            }

                                        }


                                    }

                                    // Horizon doubles as the Atm weight for HiperRadius. 0 gives
                                    // terrain. A non-zero value skips relief and lifts the vertex
                                    // by Atm times the atmosphere range in Collision, then again
                                    // by AtmAlt·Atm in HiperRadius.
                                    HiperRadius(fa, PList[y][o], PList[y][o].Horizon);

                                    PList[y][o].ViewRange = Atmos.ViewRange;
                                    // AtmDens is three times the atmosphere thickness at the
                                    // vertex divided by the view range, so Atmos.ViewRange must be
                                    // non-zero for a finite value.
                                    PList[y][o].AtmDens = ((PList[y][o].AtmAlt * 3) / Atmos.ViewRange);

                                    // Vertices with Horizon 0.01 take the opaque atmosphere colour
                                    // with a black shadow. Any other positive Horizon gives alpha
                                    // (1 − Horizon²)·255; for example, 0.5 gives 191.
                                    if (PList[y][o].Horizon == 0.01f & Atmos.Exist)
                                    {
                                        PList[y][o].Color = Atmos.AtmColor.ToArgb();
                                        PList[y][o].Color_Orig = Atmos.AtmColor.ToArgb();
                                        PList[y][o].ShadowColorOriginal = System.Drawing.Color.FromArgb(255, 0, 0, 0).ToArgb();

                                    }
                                    if (PList[y][o].Horizon != 0.01f & PList[y][o].Horizon > 0 & Atmos.Exist)
                                    {
                                        PList[y][o].Color = System.Drawing.Color.FromArgb((int)((1 - Math.Pow(PList[y][o].Horizon, 2)) * 255), Atmos.AtmColor.R, Atmos.AtmColor.G, Atmos.AtmColor.B).ToArgb();
                                        PList[y][o].Color_Orig = System.Drawing.Color.FromArgb((int)((1 - Math.Pow(PList[y][o].Horizon, 2)) * 255), Atmos.AtmColor.R, Atmos.AtmColor.G, Atmos.AtmColor.B).ToArgb();
                                        PList[y][o].ShadowColorOriginal = System.Drawing.Color.FromArgb((int)((1 - Math.Pow(PList[y][o].Horizon, 2)) * 255), 0, 0, 0).ToArgb();

                                    }



                                }
                                else
                                {

                                    a = (y - (h / 2));
                                    b = (o - (h / 2));
                                    double cos = Math.Sqrt(a * a + b * b);
                                    if (cos == 0) { cos = 1; }

                                    double sin = a / cos;
                                    cos = b / cos;

                                    double sc = Math.Abs(a / (h / 2));
                                    double sd = Math.Abs(b / (h / 2));

                                    if (sd > sc) { sc = sd; }

                                    if (a == b) { sc = (Math.Abs(a) + .5) / ((float)h / 2); }

                                    // Inner vertices scale the direction by sc directly, without
                                    // the border's power and blend.
                                    sin *= sc;
                                    cos *= sc;

                                    double ag2 = Math.PI - a1;
                                    double ag1 = (Math.PI - a1) / 2f;

                                    rz = -Math.Sin(sin * ag1) * Math.Cos(cos * ag1);
                                    rx = -Math.Cos(sin * ag1) * Math.Cos(cos * ag1);
                                    ry = -Math.Sin(cos * ag1);



                                    PList[y][o] = new Point3D((int)(rnd.NextDouble() * StepsP));

                                    PList[y][o].X = X + (Trn2.DAX * rx + Trn2.DBX * ry + Trn2.DCX * rz);
                                    PList[y][o].Y = Y + (Trn2.DAY * rx + Trn2.DBY * ry + Trn2.DCY * rz);
                                    PList[y][o].Z = Z + (Trn2.DAZ * rx + Trn2.DBZ * ry + Trn2.DCZ * rz);

                                    // Horizon 1 lifts inner vertices by the full atmosphere range,
                                    // and all three of their colours have zero alpha.
                                    PList[y][o].Horizon = 1;

                                    HiperRadius(fa, PList[y][o], PList[y][o].Horizon);

                                    PList[y][o].ViewRange = Atmos.ViewRange;
                                    PList[y][o].AtmDens = ((PList[y][o].AtmAlt * 3) / Atmos.ViewRange);

                                    PList[y][o].Color = System.Drawing.Color.FromArgb(0, 0, 0, 150).ToArgb();
                                    PList[y][o].Color_Orig = System.Drawing.Color.FromArgb(0, 0, 0, 150).ToArgb();
                                    PList[y][o].ShadowColorOriginal = System.Drawing.Color.FromArgb(0, 0, 0, 150).ToArgb();


                                }


                            }

                        }

                        // Each grid cell gives two triangles, and their normals are added to the
                        // corner vertices through p1, p2, p3. The second call's vertex order is
                        // chosen so both triangles wind the same way.
                        for (int y = 0; y < h - 1; y++)
                        {
                            for (int o = 0; o < h - 1; o++)
                            {
                                Point3D p1 = PList[y][o + 1];
                                Point3D p2 = PList[y + 1][o];
                                Point3D p3 = PList[y][o];

                                Vector v = GenerateNormals(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);

                                p1.SumVect(v);
                                p2.SumVect(v);
                                p3.SumVect(v);

                                p1 = PList[y + 1][o + 1];
                                p2 = PList[y + 1][o];
                                p3 = PList[y][o + 1];

                                v = GenerateNormals(p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z, p1.X, p1.Y, p1.Z);

                                p1.SumVect(v);
                                p2.SumVect(v);
                                p3.SumVect(v);
                            }

                        }


                    }

                    #endregion

                }
            }



            #endregion

            #region "General Procedures"


            // Color_Orig is reset from Color for every vertex when Update is set and either the
            // mesh is not projected or ActualizeVal is 0. If no branch rebuilt PList in this call,
            // the loop walks the mesh from an earlier call, so PList must already exist.
            if (ActualizeVal == 0 | !Projected)
            {


                if (Update)
                {

                    for (int wx = 0; wx < PList.GetLength(0); wx++)
                    {
                        for (int wy = 0; wy < PList[wx].GetLength(0); wy++)
                        {

                            PList[wx][wy].Color_Orig = PList[wx][wy].Color;

                        }
                    }
                }
            }

            #endregion

        }

        /// <summary>
        /// Finishes one vertex. It picks a colour and specular value from the cloud layer or the
        /// terrain, and moves the vertex along the line to the centre onto the computed surface. It
        /// then records atmosphere thickness and surface height, lifts the vertex by Atm of that
        /// thickness, and stores its projection. difac gates detail octaves, and Atm is the
        /// atmosphere weight (0 for ground).
        /// </summary>
        public void HiperRadius(double difac, Point3D Pt1, float Atm)
        {

            #region "Clouds, Surface, Hiper Radius"

            double m1;

            float[] a1;

            // Clouds replace terrain whenever the atmosphere is cloudy and the vertex is not under
            // the clouds. Spec is left unchanged in this branch.
            if (Atmos.Cloudy & !UnderCloud)
            {


                a1 = Cloud(difac, Pt1.X, Pt1.Y, Pt1.Z, Atm);

                int a4 = 0;
                int a5 = 0;
                int a6 = 0;

                m1 = a1[4];

                a4 = Atmos.ColV3.R;
                a5 = Atmos.ColV3.G;
                a6 = Atmos.ColV3.B;

                float b3 = 0;

                // m1 becomes the height above the cloud base. The colour starts at ColV3, and each
                // lower band (below RelCloud1/1.5, /2 and /5) overrides it with a blend, so the
                // lowest matching band wins. For RelCloud1 300 and m1 100: 100 is below 200,
                // blending ColV3 and ColV2 by 0.5; below 150, blending ColV2 and ColV1 by about
                // 0.67; not below 60, so the second blend stands.
                m1 -= Atmos.AltCloud;

                if (m1 < Atmos.RelCloud1 / 1.5)
                {
                    b3 = (float)m1 / (Atmos.RelCloud1 / 1.5f);

                    System.Drawing.Color fcc0;
                    fcc0 = new ColorOp().SumColF(Atmos.ColV3.ToArgb(), Atmos.ColV2.ToArgb(), b3);

                    a4 = fcc0.R;
                    a5 = fcc0.G;
                    a6 = fcc0.B;

                }
                if (m1 < Atmos.RelCloud1 / 2f)
                {
                    b3 = (float)m1 / (Atmos.RelCloud1 / 2f);

                    System.Drawing.Color fcc0;
                    fcc0 = new ColorOp().SumColF(Atmos.ColV2.ToArgb(), Atmos.ColV1.ToArgb(), b3);

                    a4 = fcc0.R;
                    a5 = fcc0.G;
                    a6 = fcc0.B;

                }
                if (m1 < Atmos.RelCloud1 / 5f)
                {
                    b3 = (float)m1 / (Atmos.RelCloud1 / 5f);

                    System.Drawing.Color fcc0;
                    fcc0 = new ColorOp().SumColF(Atmos.ColV1.ToArgb(), Atmos.ColL.ToArgb(), b3);

                    a4 = fcc0.R;
                    a5 = fcc0.G;
                    a6 = fcc0.B;

                }

                m1 += Atmos.AltCloud;

                Pt1.Color = System.Drawing.Color.FromArgb(a4, a5, a6).ToArgb();

            }
            else
            {




                int a3 = 0;
                int a4 = 0;
                int a5 = 0;

                // m1 is Collision's final height. m2 is its pre-flattening height, which Collision
                // leaves at 0 unless the raw height was at or below Surf.SeaLev.
                a1 = Collision(difac, Pt1.X, Pt1.Y, Pt1.Z, Atm);

                m1 = a1[4];
                double m2 = a1[5];

                a3 = 0;
                a4 = 0;
                a5 = 0;

                float c1 = 1;

                if (Relief)
                {
                    if (star)
                    {
                        a3 = Surf.ColL.R;
                        a4 = Surf.ColL.G;
                        a5 = Surf.ColL.B;

                        Pt1.Color = System.Drawing.Color.FromArgb(a3, a4, a5).ToArgb();

                    }
                    else
                    {

                        // Bands from the top: above Rel1/2 is ColM with spec4. Between Rel1/3 and
                        // Rel1/2, ColV3 and ColV2 blend by m1/(Rel1/2). Between Rel1/10 and
                        // Rel1/3, ColV2 and ColV1 blend by m1/(Rel1/2.5). Below Rel1/10, ColV1 and
                        // ColL blend by m1/(Rel1/10). For Rel1 1000 and m1 200, the second of
                        // these applies with weight 0.5.
                        if (m1 > Surf.Rel1 / 2f)
                        {
                            a3 = Surf.ColM.R;
                            a4 = Surf.ColM.G;
                            a5 = Surf.ColM.B;

                            c1 = Surf.spec4;
                        }
                        else
                        {
                            if (m2 >= Surf.SeaLev & m1 > 0)
                            {
                                if (m1 < Surf.Rel1 / 2f & m1 > Surf.Rel1 / 3f & m1 > Surf.Rel1 / 10f)
                                {
                                    double b3 = m1 / (Surf.Rel1 / 2f);

                                    System.Drawing.Color fcc0;
                                    fcc0 = new ColorOp().SumColF(Surf.ColV3.ToArgb(), Surf.ColV2.ToArgb(), (float)b3);

                                    a3 = fcc0.R;
                                    a4 = fcc0.G;
                                    a5 = fcc0.B;

                                    c1 = Surf.spec3;
                                }
                                if (m1 < Surf.Rel1 / 3f & m1 > Surf.Rel1 / 10f)
                                {
                                    double b3 = m1 / (Surf.Rel1 / 2.5f);

                                    System.Drawing.Color fcc0;
                                    fcc0 = new ColorOp().SumColF(Surf.ColV2.ToArgb(), Surf.ColV1.ToArgb(), (float)b3);

                                    a3 = fcc0.R;
                                    a4 = fcc0.G;
                                    a5 = fcc0.B;

                                    c1 = Surf.spec2;
                                }
                                if (m1 < Surf.Rel1 / 10f)
                                {
                                    double b3 = m1 / (Surf.Rel1 / 10f);

                                    System.Drawing.Color fcc0;
                                    fcc0 = new ColorOp().SumColF(Surf.ColV1.ToArgb(), Surf.ColL.ToArgb(), (float)b3);

                                    a3 = fcc0.R;
                                    a4 = fcc0.G;
                                    a5 = fcc0.B;

                                    c1 = Surf.spec1;
                                }
                            }
                            else
                            {


                                // With a sea, ColS and ColL blend with weight 1 − b3, where b3 =
                                // 200/(250 + |m2|) uses the raw depth m2; depth 750 gives b3 0.2
                                // and weight 0.8. Without a sea, b3 is 3000/(3000 + |m1|). Both
                                // colours are rebuilt from RGB, so their alpha is dropped.
                                if (m2 <= Surf.SeaLev)
                                {
                                    float b3 = 0;

                                    if (Surf.sea)
                                    {

                                        b3 = (float)(200 / (250 + Math.Abs(m2)));
                                        c1 = Surf.spec;
                                    }
                                    else
                                    {


                                        b3 = (float)(3000 / (3000 + Math.Abs(m1)));
                                        c1 = Surf.spec;
                                    }



                                    System.Drawing.Color fcc0;
                                    fcc0 = new ColorOp().SumColF(Color.FromArgb(Surf.ColS.R, Surf.ColS.G, Surf.ColS.B).ToArgb(), Color.FromArgb(Surf.ColL.R, Surf.ColL.G, Surf.ColL.B).ToArgb(), 1 - b3);

                                    a3 = fcc0.R;
                                    a4 = fcc0.G;
                                    a5 = fcc0.B;


                                }
                                else
                                {
                                    // The remaining case, m2 above sea level with m1 not positive,
                                    // uses the plain land colour ColL and spec0.
                                    a3 = Surf.ColL.R;
                                    a4 = Surf.ColL.G;
                                    a5 = Surf.ColL.B;

                                    c1 = Surf.spec0;
                                }
                            }



                        }

                        Pt1.Spec = c1;
                        Pt1.Color = System.Drawing.Color.FromArgb(a3, a4, a5).ToArgb();

                    }



                }
                else
                {
                    // Without relief, the vertex gets the flat ColL and a fixed specular value of
                    // 5.
                    Pt1.Color = Surf.ColL.ToArgb();
                    Pt1.Spec = 5;
                }


            }

            // Moves the vertex toward the centre by a1[3] along the unit vector a1[0..2], where
            // a1[3] is postn[3] minus the target radius. With rings, or a vertex at the centre,
            // the array is all zeros and nothing moves.
            Pt1.X += a1[3] * a1[0];
            Pt1.Y += a1[3] * a1[1];
            Pt1.Z += a1[3] * a1[2];

            Pt1.AtmAlt = AtmDist1(Pt1.X, Pt1.Y, Pt1.Z);
            Pt1.SrfAlt = (float)SurfDist1(Pt1.X, Pt1.Y, Pt1.Z, 0);

            // With an atmosphere, the vertex is pushed back outward, against the centre direction,
            // by Atm times the thickness there. Atm 0 leaves ground vertices where they are.
            if (Atmos.Exist)
            {
                double alt;

                alt = Pt1.AtmAlt * Atm;

                Pt1.X -= alt * a1[0];
                Pt1.Y -= alt * a1[1];
                Pt1.Z -= alt * a1[2];
            }

            // Projection comes last so that PrX, PrY and PrZ reflect every adjustment above.
            double[] rpos = Trn.CalculateOb_Pr(Pt1.X, Pt1.Y, Pt1.Z);

            Pt1.PrX = rpos[0];
            Pt1.PrY = rpos[1];
            Pt1.PrZ = rpos[2];

            #endregion


        }

        /// <summary>
        /// Computes the target surface in the direction from the centre to (oX, oY, oZ) and returns
        /// ten floats. Entries 0 to 2 are the unit vector toward the centre; entry 3 is postn[3]
        /// minus the surface radius in that direction; entry 4 is the final height creep and entry
        /// 5 the pre-flattening height creep2. The rest stay 0, and everything stays 0 for rings or
        /// a point at the centre. Relief and features are added only when Atm is 0.
        /// </summary>
        public float[] Collision(double difac, double oX, double oY, double oZ, float Atm)
        {

            #region "Hiper Radius, Surface Generator"

            float[] rt = new float[10];

            float altitude = 0;

            if (!Anell.Exist)
            {
                float j6 = 0;
                float j7 = 0;
                float j8 = 0;

                float j9 = 0;
                float j0 = 0;
                float j11 = 0;

                rt[0] = (float)(X - oX);
                rt[1] = (float)(Y - oY);
                rt[2] = (float)(Z - oZ);

                float dist = (float)Math.Sqrt(rt[0] * rt[0] + rt[1] * rt[1] + rt[2] * rt[2]);

                if (dist > 0)
                {
                    rt[0] /= dist;
                    rt[1] /= dist;
                    rt[2] /= dist;

                    float[] postn = Trn.CalculateOb(oX, oY, oZ);

                    float d1 = postn[0];
                    float d2 = postn[1];
                    float d3 = postn[2];

                    // Dividing by the axis ratios and then by the c-norm puts the local
                    // coordinates on the unit surface |x|^c + |y|^c + |z|^c = 1. A zero norm
                    // becomes 1. Multiplying later by RadiX + creep, RadiY + creep and RadiZ +
                    // creep stretches that shape to the body size plus height.
                    postn[0] /= (float)(RadiX / RadiZ);
                    postn[1] /= (float)(RadiY / RadiZ);

                    float e = (float)Math.Pow(Math.Pow(Math.Abs(postn[0]), c) + Math.Pow(Math.Abs(postn[1]), c) + Math.Pow(Math.Abs(postn[2]), c), 1 / c);

                    if (e == 0) { e = 1; }

                    postn[0] /= e;
                    postn[1] /= e;
                    postn[2] /= e;

                    float creep = Surf.InitialHeight;
                    float creep2 = 0;

                    if (Atm == 0)
                    {
                        // j9, j0 and j11 are acos angles of the local coordinates. Values outside
                        // −1..1 give NaN, which is replaced by 0. Every sinusoid below depends
                        // only on these, so the terrain is a fixed function of direction.
                        j9 = (float)Math.Acos(d1);
                        j0 = (float)Math.Acos(d2);
                        j11 = (float)Math.Acos(d3);

                        if (double.IsNaN(j9)) { j9 = 0; }
                        if (double.IsNaN(j0)) { j0 = 0; }
                        if (double.IsNaN(j11)) { j11 = 0; }

                        // m3 is a longitude in −1..1, built from acos(|d1|/√(d1² + d2²))/π with
                        // quadrant fixes. n3 is a latitude, asin(d3/|d|)/π, in −0.5..0.5. A point
                        // on the d3 axis gives NaN for m3, which skips the feature lookup below.
                        float m3 = (float)(Math.Acos(Math.Abs(d1 / Math.Sqrt(d1 * d1 + d2 * d2))) / Math.PI);
                        float n3 = (float)(Math.Asin(d3 / Math.Sqrt((d1 * d1) + (d2 * d2) + (d3 * d3))) / Math.PI);

                        float var3 = 0;

                        if (d1 < 0 & d2 >= 0) { m3 = 1 - m3; }
                        if (d1 < 0 & d2 < 0) { m3 = 1 + m3; }
                        if (d1 > 0 & d2 < 0) { m3 = 2 - m3; }

                        m3 -= 1;

                        if (Relief)
                        {
                            #region "Surface"

                            // Canyons use three rectified sums of sinusoids raised to 0.35, each
                            // scaled by RelCan·FacCan. A total above RelCan is capped to RelCan,
                            // and creep changes by total − RelCan, which is never positive, so
                            // canyons only cut down.
                            if (Surf.canyons)
                            {

                                j6 += (float)(Math.Pow(Math.Abs(Math.Sin(j11 * 2 * Surf.DenCan) + Math.Sin(j0 * 2.5 * Surf.DenCan) + Math.Cos(j9 * 3 * Surf.DenCan)),
                                   0.35) * Surf.RelCan * Surf.FacCan);

                                j7 += (float)(Math.Pow(Math.Abs(Math.Sin(j11 * 4 * Surf.DenCan) + Math.Cos(j0 * 2 * Surf.DenCan) * Math.Cos(j9 * 3.5 * Surf.DenCan)),
                                    0.35) * Surf.RelCan * Surf.FacCan);

                                j8 += (float)(Math.Pow(Math.Abs(Math.Cos(j11 * 3 * Surf.DenCan) + Math.Sin(j0 * 2.5 * Surf.DenCan) + Math.Sin(j9 * 4 * Surf.DenCan)),
                                    0.35) * Surf.RelCan * Surf.FacCan);

                                if ((j6 + j7 + j8) > Surf.RelCan) { j6 = Surf.RelCan; j7 = 0; j8 = 0; }

                                creep += (j6 + j7 + j8 - Surf.RelCan);

                                j6 = 0;
                                j7 = 0;
                                j8 = 0;



                            }

                            // Base terrain is four octaves of sine and cosine products with
                            // amplitudes 0.4, 0.3, 0.15 and 0.05 of Surf.Rel1, always applied when
                            // Relief is on.
                            j6 += (float)(Math.Pow(Math.Sin(j9 * 4) * Math.Sin(j0 * 2) * Math.Cos(j11 * 5), 1) * Surf.Rel1 * .4);
                            j7 += (float)(Math.Pow(Math.Sin(j9 * 2) * Math.Cos(j11 * 3) * Math.Cos(j0 * 2), 1) * Surf.Rel1 * .4);
                            j8 += (float)(Math.Pow(Math.Cos(j0 * 3) * Math.Sin(j11 * 2) * Math.Sin(j9 * 4), 1) * Surf.Rel1 * .4);

                            j6 += (float)(Math.Pow(Math.Sin(j9 * 3) * Math.Sin(j0 * 4) * Math.Cos(j11 * 4), 1) * Surf.Rel1 * .3);
                            j7 += (float)(Math.Pow(Math.Sin(j11 * 2) * Math.Cos(j11 * 5) * Math.Cos(j0 * 3), 1) * Surf.Rel1 * .3);
                            j8 += (float)(Math.Pow(Math.Cos(j0 * 4) * Math.Sin(j11 * 2) * Math.Sin(j9 * 1), 1) * Surf.Rel1 * .3);

                            j6 += (float)(Math.Pow(Math.Sin(j0 * 14) * Math.Sin(j0 * 12) * Math.Cos(j11 * 15), 1) * Surf.Rel1 * .15);
                            j7 += (float)(Math.Pow(Math.Sin(j9 * 12) * Math.Cos(j11 * 13) * Math.Cos(j0 * 12), 1) * Surf.Rel1 * .15);
                            j8 += (float)(Math.Pow(Math.Cos(j11 * 13) * Math.Sin(j11 * 12) * Math.Sin(j9 * 14), 1) * Surf.Rel1 * .15);

                            j6 += (float)(Math.Pow(Math.Sin(j9 * 15) * Math.Sin(j0 * 15) * Math.Cos(j11 * 12), 1) * Surf.Rel1 * .05);
                            j7 += (float)(Math.Pow(Math.Sin(j11 * 15) * Math.Cos(j11 * 17) * Math.Cos(j0 * 13), 1) * Surf.Rel1 * .05);
                            j8 += (float)(Math.Pow(Math.Cos(j0 * 17) * Math.Sin(j11 * 13) * Math.Sin(j9 * 12), 1) * Surf.Rel1 * .05);

                            // Finer octaves depend on difac: below pro2, two groups at 0.025·Rel1;
                            // below pro1, two more at 0.015·Rel1. A smaller difac, meaning a
                            // nearer view, therefore gets more detail.
                            if (difac < pro2)
                            {
                                j6 += (float)(Math.Pow(Math.Sin(j9 * 34) * Math.Sin(j0 * 22) * Math.Cos(j11 * 20), 1) * Surf.Rel1 * .025f);
                                j7 += (float)(Math.Pow(Math.Sin(j9 * 42) * Math.Cos(j11 * 33) * Math.Cos(j0 * 22), 1) * Surf.Rel1 * .025f);
                                j8 += (float)(Math.Pow(Math.Cos(j0 * 23) * Math.Sin(j11 * 52) * Math.Sin(j9 * 44), 1) * Surf.Rel1 * .025f);

                                j6 += (float)(Math.Pow(Math.Sin(j11 * 25) * Math.Sin(j0 * 35) * Math.Cos(j11 * 22), 1) * Surf.Rel1 * .025f);
                                j7 += (float)(Math.Pow(Math.Sin(j9 * 35) * Math.Cos(j11 * 37) * Math.Cos(j0 * 33), 1) * Surf.Rel1 * .025f);
                                j8 += (float)(Math.Pow(Math.Cos(j0 * 47) * Math.Sin(j11 * 23) * Math.Sin(j9 * 42), 1) * Surf.Rel1 * .025f);


                                if (difac < pro1)
                                {
                                    j6 += (float)(Math.Pow(Math.Sin(j11 * 125) * Math.Sin(j0 * 135) * Math.Cos(j11 * 122), 1) * Surf.Rel1 * .015f);
                                    j7 += (float)(Math.Pow(Math.Sin(j9 * 135) * Math.Cos(j11 * 137) * Math.Cos(j0 * 133), 1) * Surf.Rel1 * .015f);
                                    j8 += (float)(Math.Pow(Math.Cos(j0 * 147) * Math.Sin(j11 * 123) * Math.Sin(j9 * 142), 1) * Surf.Rel1 * .015f);

                                    j6 += (float)(Math.Pow(Math.Sin(j11 * 325) * Math.Sin(j0 * 335) * Math.Cos(j11 * 322), 1) * Surf.Rel1 * .015f);
                                    j7 += (float)(Math.Pow(Math.Sin(j9 * 335) * Math.Cos(j11 * 337) * Math.Cos(j0 * 333), 1) * Surf.Rel1 * .015f);
                                    j8 += (float)(Math.Pow(Math.Cos(j0 * 347) * Math.Sin(j11 * 323) * Math.Sin(j9 * 342), 1) * Surf.Rel1 * .015f);

                                    if (!star)
                                    {
                                        if (difac < pro0)
                                        {

                                            // tf = sum of radii/300000, about the mean radius over
                                            // 100000, is the highest coastal octave. It is capped
                                            // at 2, or at 3 when difac is below pro. loop2 starts
                                            // at 2, so tf below 2 adds nothing. For a mean radius
                                            // of 300000 with difac below pro, octaves 2 and 3 run
                                            // at frequencies 200 and 2000.
                                            int tf = (int)(((RadiX + RadiY + RadiZ) / 3000.0) / 100.0);

                                            int loop;

                                            loop = 2;

                                            if (difac < pro)
                                            {
                                                loop = 3;
                                            }

                                            if (tf > loop)
                                            {
                                                tf = loop;
                                            }

                                            float a2 = Surf.Rel2 * 3;



                                            // With coasts, each octave's amplitude is Rel2·3
                                            // divided by its frequency, tripled where the running
                                            // height already exceeds Rel1/3. The loop stops as
                                            // soon as the running height is negative, so these
                                            // octaves stay off low ground. Without coasts, every
                                            // octave runs at twice that amplitude.
                                            if (Surf.coast)
                                            {
                                                for (int loop2 = 2; loop2 <= tf; ++loop2)
                                                {
                                                    float aaa;

                                                    aaa = 1;

                                                    if (j6 + j7 + j8 < 0)
                                                    {
                                                        break;
                                                    }

                                                    aaa = (float)(Math.Pow(10, loop2) * 2);

                                                    float x2 = (float)(a2 * (1f / aaa));

                                                    if (j6 + j7 + j8 > Surf.Rel1 / 3f)
                                                    {
                                                        x2 *= 3;
                                                    }

                                                    j6 += (float)(Math.Pow(Math.Sin(j11 * j0 * 2 * aaa) * Math.Sin((j0 + j9) * 4 * aaa) * Math.Cos(j11 * 2 * aaa), 1) * x2);

                                                    j7 += (float)(Math.Pow(Math.Sin(j11 * j9 * 4 * aaa) * Math.Cos((j11 + j0) * 3 * aaa) * Math.Cos(j0 * 3 * aaa), 1) * x2);

                                                    j8 += (float)(Math.Pow(Math.Cos(j11 * j0 * 3 * aaa) * Math.Sin((j11 + j9) * 2 * aaa) * Math.Sin(j9 * 4 * aaa), 1) * x2);

                                                }
                                            }
                                            else
                                            {
                                                for (int loop2 = 2; loop2 <= tf; ++loop2)
                                                {
                                                    float aaa;

                                                    aaa = (float)(Math.Pow(10, loop2) * 2);

                                                    float x2 = (float)(a2 * (2f / aaa));

                                                    j6 += (float)(Math.Pow(Math.Sin(j11 * j0 * 2 * aaa) * Math.Sin((j0 + j9) * 4 * aaa) * Math.Cos(j11 * 2 * aaa), 1) * x2);

                                                    j7 += (float)(Math.Pow(Math.Sin(j11 * j9 * 4 * aaa) * Math.Cos((j11 + j0) * 3 * aaa) * Math.Cos(j0 * 3 * aaa), 1) * x2);

                                                    j8 += (float)(Math.Pow(Math.Cos(j11 * j0 * 3 * aaa) * Math.Sin((j11 + j9) * 2 * aaa) * Math.Sin(j9 * 4 * aaa), 1) * x2);

                                                }

                                            }



                                        }
                                    }
                                }

                            }

                            // The octave sums join creep, which already holds InitialHeight plus
                            // any canyon cut.
                            creep += (j6 + j7 + j8);


                            // Sea and peak shaping apply to planets only; stars keep the raw
                            // height.
                            if (!star)
                            {
                                #region "Planetary Surface"

                                // For heights at or below SeaLev, creep2 keeps the raw value. With
                                // a sea, creep is flattened to SeaLev. Without one, positive
                                // heights are divided by 3 and negative ones deepened by 10%.
                                if (creep <= Surf.SeaLev)
                                {
                                    if (!Surf.sea)
                                    {
                                        creep2 = creep;
                                        if (creep > 0)
                                        {
                                            creep /= 3;
                                        }
                                        else
                                        {
                                            creep *= 1.1f;
                                        }

                                    }
                                    else
                                    {
                                        creep2 = creep;
                                        creep = Surf.SeaLev;
                                    }

                                }
                                else
                                {
                                    // Above sea level, heights are capped at Rel1, and the range
                                    // Rel1/8..Rel1 is remapped by a fifth power. This keeps both
                                    // ends fixed and presses middle heights down: with Rel1 800, a
                                    // height of 450 gives frac 0.5 and becomes 100 + 0.03125·700 ≈
                                    // 121.9.
                                    if (creep > Surf.Rel1) { creep = Surf.Rel1; }

                                    if (creep > Surf.Rel1 / 8f & creep < Surf.Rel1)
                                    {
                                        float frac = 1 - (Surf.Rel1 - creep) / (Surf.Rel1 * .875f);
                                        creep = Surf.Rel1 / 8 + (float)Math.Pow(frac, 5) * (Surf.Rel1 * .875f);

                                    }

                                }

                                #endregion
                            }

                            #endregion
                        }


                        if ((!float.IsNaN(m3)) & (!float.IsNaN(n3)))
                        {
                            #region "Mallfeatures: Volcanoes etc"

                            // x22 = (int)((1 + m3)·100) lies in 0..199, and y33 = (int)((1 +
                            // n3)·100) lies in 50..150, so Surf.MallFeat must cover those indices.
                            // A null cell means there are no features there.
                            int x22 = (int)((1 + m3) * 100);
                            int y33 = (int)((1 + n3) * 100);

                            if (Surf.MallFeat[x22, y33] != null)
                            {
                                for (int i2 = 0; i2 < (Surf.MallFeat[x22, y33].List.Length); i2++)
                                {
                                    int fo44 = Surf.MallFeat[x22, y33].List[i2];

                                    // Angular differences wrap: a difference above 1 is replaced
                                    // by 2 minus it, so longitudes −0.95 and 0.95 come out 0.1
                                    // apart.
                                    float dfm = Math.Abs(m3 - Surf.Lat1.List[fo44]);
                                    if (dfm > 1) { dfm = 2 - dfm; }
                                    float dfn = Math.Abs(n3 - Surf.Lon1.List[fo44]);
                                    if (dfn > 1) { dfn = 2 - dfn; }

                                    float distm = (float)Math.Sqrt(dfm * dfm + dfn * dfn);

                                    if (distm < Surf.Rad1.List[fo44])
                                    {
                                        // Each feature in range adds a radial profile. difrad is
                                        // the distance over the feature radius and xf the profile
                                        // factor; vsa = 0.7·xf and vsb = 0.6·xf split the profile
                                        // into an outer slope, a ring and an inner part. With xf 1
                                        // and Alt1 100, difrad 0.8 lies on the slope and adds
                                        // (0.2/0.3)·100 ≈ 66.7, reaching 100 at difrad 0.7.
                                        float xf = Surf.Prf1.List[fo44];

                                        float difrad = distm / Surf.Rad1.List[fo44];

                                        float vs1 = 0.7f;
                                        float vs2 = 0.6f;

                                        float vsa = xf * vs1;
                                        float vsb = xf * vs2;

                                        if (difrad > vsa)
                                        {
                                            var3 += (float)((1 - (float)difrad) / (1 - vsa)) * Surf.Alt1.List[fo44] * xf;


                                        }

                                        // Between vsb and vsa the height falls from Alt1·xf by up
                                        // to 0.7·Alt1. Inside vsb it subtracts a further (1 −
                                        // difrad/vsb)^(xf/2)·Alt1, giving −70 at the centre for xf
                                        // 1 and Alt1 100.
                                        if ((difrad <= vsa) & (difrad >= vsb))
                                        {
                                            var3 += (float)((Surf.Alt1.List[fo44] * xf) - (((vsa - (float)difrad) / (vsa - vsb)) * Surf.Alt1.List[fo44] * vs1));

                                        }

                                        if (difrad < vsb)
                                        {
                                            var3 += (float)((Surf.Alt1.List[fo44] * (float)xf) - (Surf.Alt1.List[fo44] * vs1 * xf) - (Math.Pow(1 - ((float)difrad / vsb), (xf / 2)) * (Surf.Alt1.List[fo44])));
                                        }

                                    }

                                }
                            }


                            #endregion

                        }

                        // Features are added even without Relief, as long as Atm is 0.
                        creep += var3;

                    }

                    if (Atmos.Exist)
                    {
                        // A non-zero Atm lifts the surface by that fraction of the atmosphere
                        // range; this is how horizon and inner 2D vertices are raised.
                        creep += (Atmos.AtmRange * Atm);
                    }

                    postn[0] *= (float)(RadiX + creep);
                    postn[1] *= (float)(RadiY + creep);
                    postn[2] *= (float)(RadiZ + creep);

                    dist = (float)Math.Sqrt(postn[0] * postn[0] + postn[1] * postn[1] + postn[2] * postn[2]);

                    if (dist == 0) { dist = 1; }

                    rt[3] = postn[3] - dist;
                    rt[4] = creep;
                    rt[5] = creep2;

                }
            }


            return rt;


            #endregion



        }

        /// <summary>
        /// Cloud-layer counterpart of Collision, with the same layout for entries 0 to 3 and the
        /// cloud altitude in entry 4. Angles are scaled by Atmos.HorFacX, HorFacY and HorFacZ, the
        /// base is AltCloud + InitialCloud, and octave amplitudes use RelCloud1. Everything stays 0
        /// for rings or a point at the centre.
        /// </summary>
        public float[] Cloud(double difac, double oX, double oY, double oZ, float Atm)
        {
            #region "Clouds"
            float[] rt = new float[10];


            if (!Anell.Exist)
            {

                float j6 = 0;

                float j7 = 0;

                float j8 = 0;


                float j9 = 0;

                float j0 = 0;

                float j11 = 0;

                float altitude = 0;

                rt[0] = (float)(X - oX);
                rt[1] = (float)(Y - oY);
                rt[2] = (float)(Z - oZ);

                float dist = (float)Math.Sqrt(rt[0] * rt[0] + rt[1] * rt[1] + rt[2] * rt[2]);

                if (dist > 0)
                {
                    rt[0] /= dist;
                    rt[1] /= dist;
                    rt[2] /= dist;

                    float[] postn = Trn.CalculateOb(oX, oY, oZ);

                    float d1 = postn[0];
                    float d2 = postn[1];
                    float d3 = postn[2];

                    postn[0] /= (float)(RadiX / RadiZ);
                    postn[1] /= (float)(RadiY / RadiZ);

                    float m = (float)Math.Pow(Math.Pow(Math.Abs(postn[0]), c) + Math.Pow(Math.Abs(postn[1]), c) + Math.Pow(Math.Abs(postn[2]), c), 1 / c);

                    if (m == 0) { m = 1; }

                    postn[0] /= m;
                    postn[1] /= m;
                    postn[2] /= m;

                    j9 = (float)Math.Acos(d1) * Atmos.HorFacX;
                    j0 = (float)Math.Acos(d2) * Atmos.HorFacY;
                    j11 = (float)Math.Acos(d3) * Atmos.HorFacZ;

                    if (double.IsNaN(j9)) { j9 = 0; }
                    if (double.IsNaN(j0)) { j0 = 0; }
                    if (double.IsNaN(j11)) { j11 = 0; }

                    altitude = Atmos.AltCloud;

                    altitude += Atmos.InitialCloud;

                    // Cloud strings mirror canyons with the sign reversed: subtracting total −
                    // RelCloud, which is never positive after the cap, never lowers the altitude.
                    if (Atmos.CloudStrings)
                    {
                        #region "String"

                        j6 += (float)(Math.Pow(Math.Abs(Math.Sin(j11 * 2 * Atmos.DenCloud) + Math.Sin(j0 * 2.5 * Atmos.DenCloud) + Math.Cos(j9 * 3 * Atmos.DenCloud)),
                           0.35) * Atmos.RelCloud * Atmos.FacCloud);

                        j7 += (float)(Math.Pow(Math.Abs(Math.Sin(j11 * 4 * Atmos.DenCloud) + Math.Cos(j0 * 2 * Atmos.DenCloud) * Math.Cos(j9 * 3.5 * Atmos.DenCloud)),
                            0.35) * Atmos.RelCloud * Atmos.FacCloud);

                        j8 += (float)(Math.Pow(Math.Abs(Math.Cos(j11 * 3 * Atmos.DenCloud) + Math.Sin(j0 * 2.5 * Atmos.DenCloud) + Math.Sin(j9 * 4 * Atmos.DenCloud)),
                            0.35) * Atmos.RelCloud * Atmos.FacCloud);


                        if ((j6 + j7 + j8) > Atmos.RelCloud) { j6 = Atmos.RelCloud; j7 = 0; j8 = 0; }



                        altitude -= (j6 + j7 + j8 - Atmos.RelCloud);

                        j6 = 0;
                        j7 = 0;
                        j8 = 0;

                        #endregion
                    }

                    // Nine fixed octaves from 0.4 down to 0.015 of RelCloud1 are applied,
                    // including a 0.05 group at frequencies near 160. Two more 0.05 groups, near
                    // 2600 and 3600, are added below pro2 and pro1 respectively.
                    j6 += (float)(Math.Pow(Math.Sin(j9 * 4) * Math.Sin(j0 * 2) * Math.Cos(j11 * 5), 1) * Atmos.RelCloud1 * .4);
                    j7 += (float)(Math.Pow(Math.Sin(j9 * 2) * Math.Cos(j11 * 3) * Math.Cos(j0 * 2), 1) * Atmos.RelCloud1 * .4);
                    j8 += (float)(Math.Pow(Math.Cos(j0 * 3) * Math.Sin(j11 * 2) * Math.Sin(j9 * 4), 1) * Atmos.RelCloud1 * .4);

                    j6 += (float)(Math.Pow(Math.Sin(j9 * 3) * Math.Sin(j0 * 4) * Math.Cos(j11 * 4), 1) * Atmos.RelCloud1 * .3);
                    j7 += (float)(Math.Pow(Math.Sin(j11 * 2) * Math.Cos(j11 * 5) * Math.Cos(j0 * 3), 1) * Atmos.RelCloud1 * .3);
                    j8 += (float)(Math.Pow(Math.Cos(j0 * 4) * Math.Sin(j11 * 2) * Math.Sin(j9 * 1), 1) * Atmos.RelCloud1 * .3);

                    j6 += (float)(Math.Pow(Math.Sin(j0 * 14) * Math.Sin(j0 * 12) * Math.Cos(j11 * 15), 1) * Atmos.RelCloud1 * .15);
                    j7 += (float)(Math.Pow((Math.Sin(j9 * 12) * Math.Cos(j11 * 13) * Math.Cos(j0 * 12)), 1) * Atmos.RelCloud1 * .15);
                    j8 += (float)(Math.Pow((Math.Cos(j11 * 13) * Math.Sin(j11 * 12) * Math.Sin(j9 * 14)), 1) * Atmos.RelCloud1 * .15);

                    j6 += (float)(Math.Pow(Math.Sin(j9 * 15) * Math.Sin(j0 * 15) * Math.Cos(j11 * 12), 1) * Atmos.RelCloud1 * .05);
                    j7 += (float)(Math.Pow(Math.Sin(j11 * 15) * Math.Cos(j11 * 17) * Math.Cos(j0 * 13), 1) * Atmos.RelCloud1 * .05);
                    j8 += (float)(Math.Pow(Math.Cos(j0 * 17) * Math.Sin(j11 * 13) * Math.Sin(j9 * 12), 1) * Atmos.RelCloud1 * .05);

                    j6 += (float)(Math.Pow(Math.Sin(j9 * 34) * Math.Sin(j0 * 22) * Math.Cos(j11 * 20), 1) * Atmos.RelCloud1 * .025f);
                    j7 += (float)(Math.Pow(Math.Sin(j9 * 42) * Math.Cos(j11 * 33) * Math.Cos(j0 * 22), 1) * Atmos.RelCloud1 * .025f);
                    j8 += (float)(Math.Pow(Math.Cos(j0 * 23) * Math.Sin(j11 * 52) * Math.Sin(j9 * 44), 1) * Atmos.RelCloud1 * .025f);

                    j6 += (float)(Math.Pow(Math.Sin(j11 * 25) * Math.Sin(j0 * 35) * Math.Cos(j11 * 22), 1) * Atmos.RelCloud1 * .025f);
                    j7 += (float)(Math.Pow(Math.Sin(j9 * 35) * Math.Cos(j11 * 37) * Math.Cos(j0 * 33), 1) * Atmos.RelCloud1 * .025f);
                    j8 += (float)(Math.Pow(Math.Cos(j0 * 47) * Math.Sin(j11 * 23) * Math.Sin(j9 * 42), 1) * Atmos.RelCloud1 * .025f);

                    j6 += (float)(Math.Pow(Math.Sin(j9 * 54) * Math.Sin(j0 * 72) * Math.Cos(j11 * 70), 1) * Atmos.RelCloud1 * .015f);
                    j7 += (float)(Math.Pow(Math.Sin(j9 * 62) * Math.Cos(j11 * 63) * Math.Cos(j0 * 62), 1) * Atmos.RelCloud1 * .015f);
                    j8 += (float)(Math.Pow(Math.Cos(j0 * 53) * Math.Sin(j11 * 52) * Math.Sin(j9 * 64), 1) * Atmos.RelCloud1 * .015f);

                    j6 += (float)(Math.Pow(Math.Sin(j11 * 165) * Math.Sin(j0 * 155) * Math.Cos(j11 * 162), 1) * Atmos.RelCloud1 * .05f);
                    j7 += (float)(Math.Pow(Math.Sin(j9 * 155) * Math.Cos(j11 * 157) * Math.Cos(j0 * 173), 1) * Atmos.RelCloud1 * .05f);
                    j8 += (float)(Math.Pow(Math.Cos(j0 * 177) * Math.Sin(j11 * 163) * Math.Sin(j9 * 152), 1) * Atmos.RelCloud1 * .05f);

                    if (difac < pro2)
                    {
                        j6 += (float)(Math.Pow(Math.Sin(j11 * 2650) * Math.Sin(j0 * 2550) * Math.Cos(j11 * 2620), 1) * Atmos.RelCloud1 * .05f);
                        j7 += (float)(Math.Pow(Math.Sin(j9 * 2550) * Math.Cos(j11 * 2570) * Math.Cos(j0 * 2703), 1) * Atmos.RelCloud1 * .05f);
                        j8 += (float)(Math.Pow(Math.Cos(j0 * 2770) * Math.Sin(j11 * 2630) * Math.Sin(j9 * 2502), 1) * Atmos.RelCloud1 * .05f);


                        if (difac < pro1)
                        {
                            j6 += (float)(Math.Pow(Math.Sin(j11 * 3650) * Math.Sin(j0 * 3550) * Math.Cos(j11 * 3620), 1) * Atmos.RelCloud1 * .05f);
                            j7 += (float)(Math.Pow(Math.Sin(j9 * 3550) * Math.Cos(j11 * 3570) * Math.Cos(j0 * 3703), 1) * Atmos.RelCloud1 * .05f);
                            j8 += (float)(Math.Pow(Math.Cos(j0 * 3770) * Math.Sin(j11 * 3630) * Math.Sin(j9 * 3502), 1) * Atmos.RelCloud1 * .05f);
                        }
                    }



                    altitude += (j6 + j7 + j8);

                    // The altitude never drops below LowCloud, and with an atmosphere never below
                    // Atm times the atmosphere range.
                    if (altitude < Atmos.LowCloud) { altitude = Atmos.LowCloud; }

                    if (Atmos.Exist)
                    {
                        if (altitude < Atmos.AtmRange * Atm) { altitude = Atmos.AtmRange * Atm; }
                    }

                    postn[0] *= (float)(RadiX + altitude);
                    postn[1] *= (float)(RadiY + altitude);
                    postn[2] *= (float)(RadiZ + altitude);




                    dist = (float)Math.Sqrt(postn[0] * postn[0] + postn[1] * postn[1] + postn[2] * postn[2]);

                    if (dist == 0) { dist = 1; }

                    rt[3] = postn[3] - dist;
                    rt[4] = altitude;


                }
            }


            return rt;


            #endregion

        }

        /// <summary>
        /// Returns postn[3] minus the radius of the base c-shaped surface (height ph = 0) in the
        /// direction of (oX, oY, oZ), without relief or features. With rings it returns the plain
        /// distance to the centre, and at the centre it returns 0.
        /// </summary>
        public double SurfDist1(double oX, double oY, double oZ, float Atm)
        {
            #region "Draw Surface, Hiper Radius"

            double[] rt = new double[4];


            rt[0] = (float)(X - oX);
            rt[1] = (float)(Y - oY);
            rt[2] = (float)(Z - oZ);

            float dist = (float)Math.Sqrt(rt[0] * rt[0] + rt[1] * rt[1] + rt[2] * rt[2]);

            if (Anell.Exist) { rt[3] = dist; }
            else
            {
                if (dist > 0)
                {
                    rt[0] /= dist;
                    rt[1] /= dist;
                    rt[2] /= dist;

                    float[] postn = Trn.CalculateOb(oX, oY, oZ);

                    float d1 = postn[0];
                    float d2 = postn[1];
                    float d3 = postn[2];

                    postn[0] /= (float)(RadiX / RadiZ);
                    postn[1] /= (float)(RadiY / RadiZ);

                    float t1 = (float)Math.Pow(Math.Pow(Math.Abs(postn[0]), c) + Math.Pow(Math.Abs(postn[1]), c) + Math.Pow(Math.Abs(postn[2]), c), 1f / c);

                    if (t1 == 0) { t1 = 1; }

                    postn[0] /= t1;
                    postn[1] /= t1;
                    postn[2] /= t1;

                    float ph = 0;

                    postn[0] *= (float)(RadiX + ph);
                    postn[1] *= (float)(RadiY + ph);
                    postn[2] *= (float)(RadiZ + ph);

                    dist = (float)Math.Sqrt(postn[0] * postn[0] + postn[1] * postn[1] + postn[2] * postn[2]);
                    if (dist == 0) { dist = 1; }
                    rt[3] = postn[3] - dist;

                }
            }
            return rt[3];

            #endregion


        }

        /// <summary>
        /// Returns the atmosphere thickness in the direction of (oX, oY, oZ). The unit vector
        /// toward the centre is scaled by the thickness and its length taken, which yields
        /// |thickness|. At the centre it returns 0.
        /// </summary>
        public float AtmDist1(double oX, double oY, double oZ)
        {
            #region "Draw Atm, Hiper Radius"

            float[] rt = new float[4];

            rt[0] = (float)(X - oX);
            rt[1] = (float)(Y - oY);
            rt[2] = (float)(Z - oZ);

            float dist = (float)Math.Sqrt(rt[0] * rt[0] + rt[1] * rt[1] + rt[2] * rt[2]);

            if (dist > 0)
            {
                rt[0] /= dist;
                rt[1] /= dist;
                rt[2] /= dist;

                float a1 = Atmos.AtmRange;

                // Geysers subtract three terms whose total is floored at −RelGeis; adding total +
                // RelGeis to AtmRange then raises the thickness. When RelGeis and FacGeis are not
                // negative, the thickness stays between AtmRange and AtmRange + RelGeis.
                if (Atmos.Geiser)
                {
                    float j6 = 0;
                    float j7 = 0;
                    float j8 = 0;

                    float j9 = 0;
                    float j0 = 0;
                    float j11 = 0;

                    float[] postn = Trn.CalculateOb(oX, oY, oZ);

                    float d1 = postn[0];
                    float d2 = postn[1];
                    float d3 = postn[2];

                    j9 = (float)Math.Acos(d1);
                    j0 = (float)Math.Acos(d2);
                    j11 = (float)Math.Acos(d3);

                    if (double.IsNaN(j9)) { j9 = 0; }
                    if (double.IsNaN(j0)) { j0 = 0; }
                    if (double.IsNaN(j11)) { j11 = 0; }


                    j6 -= (float)(Math.Pow(Math.Abs(Math.Sin(j11 * 2 * Atmos.DenGeis) + Math.Sin(j0 * 2.5 * Atmos.DenGeis) + Math.Cos(j9 * 3 * Atmos.DenGeis)),
                       0.35) * Atmos.RelGeis * Atmos.FacGeis);

                    j7 -= (float)(Math.Pow(Math.Abs(Math.Sin(j11 * 4 * Atmos.DenGeis) + Math.Cos(j0 * 2 * Atmos.DenGeis) * Math.Cos(j9 * 3.5 * Atmos.DenGeis)),
                        0.35) * Atmos.RelGeis * Atmos.FacGeis);

                    j8 -= (float)(Math.Pow(Math.Abs(Math.Cos(j11 * 3 * Atmos.DenGeis) + Math.Sin(j0 * 2.5 * Atmos.DenGeis) + Math.Sin(j9 * 4 * Atmos.DenGeis)),
                        0.35) * Atmos.RelGeis * Atmos.FacGeis);

                    if (j6 + j7 + j8 < -Atmos.RelGeis) { j6 = -Atmos.RelGeis; j7 = 0; j8 = 0; }

                    a1 += j6 + j7 + j8 + Atmos.RelGeis;

                    j6 = 0;
                    j7 = 0;
                    j8 = 0;
                }

                rt[0] *= a1;
                rt[1] *= a1;
                rt[2] *= a1;

                dist = (float)Math.Sqrt(rt[0] * rt[0] + rt[1] * rt[1] + rt[2] * rt[2]);

                rt[3] = dist;
            }

            return rt[3];

            #endregion

        }

        /// <summary>
        /// Returns the unit normal (P1 − P2) × (P1 − P3), which equals (P2 − P1) × (P3 − P1);
        /// swapping the last two points flips it. Coincident or collinear points give length 0, and
        /// float division then makes every component NaN.
        /// </summary>
        public Vector GenerateNormals(double X1, double Y1, double Z1, double X2, double Y2, double Z2,
            double X3, double Y3, double Z3)
        {
            #region "Vector Generation - Illumination"

            Vector v = new Vector();

            float X4;
            float Y4;
            float Z4;

            v.dX = (float)(X1 - X2);
            v.dY = (float)(Y1 - Y2);
            v.dZ = (float)(Z1 - Z2);

            Vector v2 = new Vector();

            v2.dX = (float)(X1 - X3);
            v2.dY = (float)(Y1 - Y3);
            v2.dZ = (float)(Z1 - Z3);

            X4 = (float)(v.dY * v2.dZ - v.dZ * v2.dY);

            Y4 = (float)(v.dZ * v2.dX - v.dX * v2.dZ);

            Z4 = (float)(v.dX * v2.dY - v.dY * v2.dX);

            float M = Convert.ToSingle(Math.Sqrt(X4 * X4 + Y4 * Y4 + Z4 * Z4));

            X4 /= M;
            Y4 /= M;
            Z4 /= M;

            Vector v3 = new Vector();

            v3.dX = X4;
            v3.dY = Y4;
            v3.dZ = Z4;

            return v3;

            #endregion

        }

        /// <summary>
        /// Returns how squarely the triangle faces (px, py, pz): the absolute cosine between the
        /// triangle's unit normal and the direction from that point to the centroid, raised to the
        /// fifth power, so 0.8 becomes about 0.328. A NaN result, from a degenerate triangle or a
        /// point on the centroid, returns 0. Any NaN vertex coordinate returns 1 without computing.
        /// </summary>
        public double ProdVect(double X1, double Y1, double Z1, double X2, double Y2, double Z2,
            double X3, double Y3, double Z3, double px, double py, double pz)
        {
            #region "Vec and Ill. Prod - Illumination"

            if (!double.IsNaN(X1) &
                !double.IsNaN(Y1) &
                !double.IsNaN(Z1) &
                !double.IsNaN(X2) &
                !double.IsNaN(Y2) &
                !double.IsNaN(Z2) &
                !double.IsNaN(X3) &
                !double.IsNaN(Y3) &
                !double.IsNaN(Z3))
            {
                Vector v1 = new Vector();

                v1.dX = (float)(X1 - X2);
                v1.dY = (float)(Y1 - Y2);
                v1.dZ = (float)(Z1 - Z2);

                Vector v2 = new Vector();

                v2.dX = (float)(X1 - X3);
                v2.dY = (float)(Y1 - Y3);
                v2.dZ = (float)(Z1 - Z3);

                Vector v3 = new Vector();

                v3.dX = (float)((X1 + X2 + X3) / 3 - px);
                v3.dY = (float)((Y1 + Y2 + Y3) / 3 - py);
                v3.dZ = (float)((Z1 + Z2 + Z3) / 3 - pz);

                float X4;
                float Y4;
                float Z4;

                X4 = (float)(v1.dY * v2.dZ - v1.dZ * v2.dY);

                Y4 = (float)(v1.dZ * v2.dX - v1.dX * v2.dZ);

                Z4 = (float)(v1.dX * v2.dY - v1.dY * v2.dX);



                double ILP = 0;

                float M = (float)Math.Sqrt(X4 * X4 + Y4 * Y4 + Z4 * Z4);

                X4 /= M;
                Y4 /= M;
                Z4 /= M;

                Vector v5 = new Vector();

                v5.dX = X4;
                v5.dY = Y4;
                v5.dZ = Z4;

                Vector v4 = new Vector();

                v4.dX = v3.dX;
                v4.dY = v3.dY;
                v4.dZ = v3.dZ;

                M = (float)Math.Sqrt(v4.dX * v4.dX + v4.dY * v4.dY + v4.dZ * v4.dZ);

                v4.dX /= M;
                v4.dY /= M;
                v4.dZ /= M;

                ILP = Math.Abs(v5.dX * v4.dX + v5.dY * v4.dY + v5.dZ * v4.dZ);

                if (double.IsNaN(ILP))
                {
                    ILP = 0;

                }

                ILP = Math.Pow(ILP, 5);
                return ILP;

            }
            else
            {
                return 1;

            }

            #endregion

        }

        /// <summary>
        /// Averages three packed ARGB colours channel by channel with integer division; alpha
        /// values 255, 255 and 0 give 170.
        /// </summary>
        public int GenerateColors(int c1, int c2, int c3)
        {
            Color c0 = Color.FromArgb(c1);
            Color c4 = Color.FromArgb(c2);
            Color c5 = Color.FromArgb(c3);

            int ta = c0.A + c4.A + c5.A;
            int tr = c0.R + c4.R + c5.R;
            int tg = c0.G + c4.G + c5.G;
            int tb = c0.B + c4.B + c5.B;

            return System.Drawing.Color.FromArgb(ta/3, tr / 3, tg / 3, tb / 3).ToArgb();
        }
    }
}
