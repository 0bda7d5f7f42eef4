/*
 * Builds each frame's scene for the renderer. It moves ship module and asteroid vertices from
 * local to world coordinates and records which lights other bodies block for each vertex. It also
 * places and recycles the asteroid field around a ring, shades vertices with point lights,
 * atmosphere tint and fog, and hands triangles to the Dr3D instance. CarregarUnits drives all of
 * this and reads the Space flags Update, Update2 and ActualizeVal to choose between full
 * regeneration and in-place updates. Light indices stored in each module's DtLi list index into
 * LightP, so lights must be added through GenerateLight before shading runs. Initialize must be
 * called once before Representar draws the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SpaceExplorer
{
    class Pantalla
    {
        /// <summary>
        /// Rotating counter that takes the values 0, 1 and 2. It advances once per CarregarUnits
        /// call, but only when Space.Update is true. Vertices whose Id equals Step are reshaded on
        /// that call, so shading work is spread across three updates unless ActualizeVal is 0 or
        /// the rh check forces every vertex.
        /// </summary>
        private int Step = 0;
        /// <summary>
        /// Camera frame. Its CX, CY, CZ give the viewer position used for fog distance, specular
        /// reflection and atmosphere path length, and Representar passes the whole frame to
        /// CameraPositioning.
        /// </summary>
        public Axis Trn_p = new Axis();
        /// <summary>
        /// Stays null until the first GenerateLight call and grows by one entry per call. Integers
        /// held in module DtLi lists are indices into this array, so removing or reordering entries
        /// would make those lists point at the wrong lights.
        /// </summary>
        public PointLight[] LightP;
        public Universe Space = new Universe();
        public Dr3D D3DFunctions = new Dr3D();
        /// <summary>
        /// When true, the transform pass rebuilds world positions for every ship module on every
        /// call. When false, only modules whose Projected flag is false are moved.
        /// </summary>
        public bool MoveAll = true;
        ColorOp Op = new ColorOp();

        /// <summary>
        /// Appends a light by copying the old array into one a single slot longer, so adding n
        /// lights performs n copies. The new light always sits at the last index; that index is the
        /// value other code must store to refer to it.
        /// </summary>
        public void GenerateLight(float X, float Y, float Z, float Intensity, int R, int G, int B, int Oi, int li)
        {
            // X, Y, Z: position
            // Intensity: Light intensity
            // R, G, B: Light color
            // O: owner
            // l: layer
            if (LightP == null)
            { LightP = new PointLight[1]; }
            else
            {
                // Keeps the old array so its entries can be copied into the longer replacement.
                // For example, with two lights the new array has length 3, entries 0 and 1 are
                // copied across, and the new light goes to index 2.
                PointLight[] AuxV = LightP;
                LightP = new PointLight[LightP.Length + 1];
                for (int i = 0; i < AuxV.Length; i++)
                { LightP[i] = AuxV[i]; }
            }
            LightP[LightP.Length - 1] = new PointLight();
            LightP[LightP.Length - 1].X = X;
            LightP[LightP.Length - 1].Y = Y;
            LightP[LightP.Length - 1].Z = Z;
            // The second set of coordinates starts equal to the position, so a new light has both
            // coordinate sets identical.
            LightP[LightP.Length - 1].PX = X;
            LightP[LightP.Length - 1].PY = Y;
            LightP[LightP.Length - 1].PZ = Z;
            LightP[LightP.Length - 1].Intensity = Intensity;
            LightP[LightP.Length - 1].R = R;
            LightP[LightP.Length - 1].G = G;
            LightP[LightP.Length - 1].B = B;
            LightP[LightP.Length - 1].Obi = Oi;
            LightP[LightP.Length - 1].Lii = li;
        }

        /// <summary>
        /// Main per-frame pass over Space. It runs in this order: resets, world transform, shadow
        /// tagging (only when ActualizeVal is 0), per-module ring and atmosphere work, lighting
        /// plus triangle emission, and finally the asteroid transform, shading and triangles. Every
        /// ship loop starts at index 1, so Ships[0] is never transformed or drawn here, although
        /// the neighbour and shadow searches do include ship 0. Fi is compared against the ship
        /// index i to give that one ship different shadow, fog and atmosphere handling.
        /// </summary>
        public void CarregarUnits(bool Fog, int Fi, int Fii, int FogCol, int SkyCol, bool Cloudy, float Range, float IntA, float Alt, float Radi)
        {
            // The three resets run before any Generate or Update triangle call in this method.
            // Reset1 runs only when Update2 is set and ResetB only when ActualizeVal is 0; ResetA
            // runs on every call.
            if (Space.Update2)
            { D3DFunctions.Reset1(); }
            if (Space.ActualizeVal == 0)
            { D3DFunctions.ResetB(); }
            D3DFunctions.ResetA();
            // Step advances only on update calls and wraps after 2. For example, Step 2 becomes 3
            // and is reset to 0, so the sequence is 0, 1, 2, 0.
            if (Space.Update == true)
            { Step++; }
            if (Step > 2)
            { Step = 0; }

            // B
            int N = Space.S_Count;
            // S is an alias of Space.Ships. N comes from S_Count, not from the array length, so
            // both the ship loops and the later searches stop at the counted ships.
            StarShip[] S = Space.Ships;
            for (int i = 1; i < N; i++)
            {
                for (int j = 0; j < S[i].M_Count; j++)
                {
                    if (S[i].Modules[j].PList != null)
                    {
                        // A non-projected module is always retransformed. Projected modules are
                        // retransformed only while MoveAll is set, so with MoveAll false they keep
                        // their last world positions.
                        if (this.MoveAll | !S[i].Modules[j].Projected)
                        {
                            for (int k = 0; k < S[i].Modules[j].PList.GetLength(0); k++)
                            {
                                for (int l = 0; l < S[i].Modules[j].PList[k].GetLength(0); l++)
                                {
                                    // World position equals the frame origin C plus PrX, PrY and
                                    // PrZ times the DA, DB and DC axis vectors. For example, a
                                    // vertex with PrX = 1 and PrY = PrZ = 0 lands at C + DA. The Y
                                    // and Z lines repeat this for the other components.
                                    S[i].Modules[j].PList[k][l].X = S[i].Modules[j].Trn.CX + S[i].Modules[j].Trn.DAX * S[i].Modules[j].PList[k][l].PrX + S[i].Modules[j].Trn.DBX * S[i].Modules[j].PList[k][l].PrY + S[i].Modules[j].Trn.DCX * S[i].Modules[j].PList[k][l].PrZ;
                                    S[i].Modules[j].PList[k][l].Y = S[i].Modules[j].Trn.CY + S[i].Modules[j].Trn.DAY * S[i].Modules[j].PList[k][l].PrX + S[i].Modules[j].Trn.DBY * S[i].Modules[j].PList[k][l].PrY + S[i].Modules[j].Trn.DCY * S[i].Modules[j].PList[k][l].PrZ;
                                    S[i].Modules[j].PList[k][l].Z = S[i].Modules[j].Trn.CZ + S[i].Modules[j].Trn.DAZ * S[i].Modules[j].PList[k][l].PrX + S[i].Modules[j].Trn.DBZ * S[i].Modules[j].PList[k][l].PrY + S[i].Modules[j].Trn.DCZ * S[i].Modules[j].PList[k][l].PrZ;
                                }
                            }
                        }
                    }
                }
            }

            // B2
            if (Space.ActualizeVal == 0)
            {
                // Shadow tagging for every vertex. It runs only on full refreshes (ActualizeVal 0)
                // because it loops over every vertex, every light, every ship and every module,
                // which makes it the most expensive step in the method.
                for (int i = 1; i < N; i++)
                {
                    for (int j = 0; j < S[i].M_Count; j++)
                    {
                        if (S[i].Modules[j].PList != null)
                        {
                            for (int k = 0; k < S[i].Modules[j].PList.GetLength(0); k++)
                            {
                                for (int l = 0; l < S[i].Modules[j].PList[k].GetLength(0); l++)
                                {
                                    Point3D P = S[i].Modules[j].PList[k][l];
                                    // Both lists are replaced before testing, so shadow entries
                                    // from an earlier refresh never carry over. A vertex that no
                                    // test marks ends up with empty lists and therefore gets no
                                    // shadow reduction in LightApp or AtmColor.
                                    P.Dt = new DataList();
                                    P.Idt = new DataListF();
                                    if (S[i].Modules[j].DtLi.List != null)
                                    {
                                        for (int m = 0; m < S[i].Modules[j].DtLi.List.Length; m++)
                                        {
                                            int lignum = S[i].Modules[j].DtLi.List[m];
                                            for (int n = 0; n < Space.S_Count; n++)
                                            {
                                                // A module is tested only against other ships'
                                                // modules. Ring modules are the exception and may
                                                // also be shadowed by modules of their own ship.
                                                if (n != i | S[i].Modules[j].Anell.Exist)
                                                {
                                                    // Only vertices of Projected modules receive shadow
                                                    // entries. Vertices of other modules still get fresh
                                                    // empty lists from the lines above.
                                                    if (S[i].Modules[j].Projected)
                                                    {
                                                        for (int o = 0; o < Space.Ships[n].M_Count; o++)
                                                        {
                                                            // Only bodies without a ring and with maxR above
                                                            // 50000 can cast a shadow. Smaller modules and ring
                                                            // modules never block light.
                                                            if (S[n].Modules[o].Anell.Exist == false & S[n].Modules[o].maxR > 50000)
                                                            {
                                                                // dist runs from the vertex to the occluder centre,
                                                                // dist2 from the vertex to the light, and dist3 from
                                                                // the occluder to the light.
                                                                double dist = Math.Sqrt((P.X - S[n].Modules[o].X) * (P.X - S[n].Modules[o].X) + (P.Y - S[n].Modules[o].Y) * (P.Y - S[n].Modules[o].Y) + (P.Z - S[n].Modules[o].Z) * (P.Z - S[n].Modules[o].Z));
                                                                double dist2 = Math.Sqrt((P.X - LightP[lignum].X) * (P.X - LightP[lignum].X) + (P.Y - LightP[lignum].Y) * (P.Y - LightP[lignum].Y) + (P.Z - LightP[lignum].Z) * (P.Z - LightP[lignum].Z));
                                                                double dist3 = Math.Sqrt((S[n].Modules[o].X - LightP[lignum].X) * (S[n].Modules[o].X - LightP[lignum].X) + (S[n].Modules[o].Y - LightP[lignum].Y) * (S[n].Modules[o].Y - LightP[lignum].Y) + (S[n].Modules[o].Z - LightP[lignum].Z) * (S[n].Modules[o].Z - LightP[lignum].Z));

                                                                // The occluder counts only if it is closer to the
                                                                // light than the vertex is. The positive dot product
                                                                // of (P minus light) and (occluder minus light) also
                                                                // places it on the vertex's side of the light rather
                                                                // than behind it.
                                                                if (dist3 < dist2 && (P.X - LightP[lignum].X) * (S[n].Modules[o].X - LightP[lignum].X) + (P.Y - LightP[lignum].Y) * (S[n].Modules[o].Y - LightP[lignum].Y) + (P.Z - LightP[lignum].Z) * (S[n].Modules[o].Z - LightP[lignum].Z) > 0)
                                                                {
                                                                    // aux is the projection of (P minus occluder) onto
                                                                    // the unit direction from the light to P. The next
                                                                    // line turns it into the perpendicular distance from
                                                                    // the occluder centre to the light ray by
                                                                    // Pythagoras. For example, dist 5 with a projection
                                                                    // of 3 gives a perpendicular distance of 4.
                                                                    double aux = (P.X - S[n].Modules[o].X) * (P.X - LightP[lignum].X) / dist2 + (P.Y - S[n].Modules[o].Y) * (P.Y - LightP[lignum].Y) / dist2 + (P.Z - S[n].Modules[o].Z) * (P.Z - LightP[lignum].Z) / dist2;
                                                                    aux = Math.Sqrt(dist * dist - aux * aux);
                                                                    // The vertex is shadowed when the light ray passes
                                                                    // closer to the occluder centre than its maxR.
                                                                    if (aux < S[n].Modules[o].maxR)
                                                                    {
                                                                        // The shadow strength grows with depth inside the
                                                                        // blocked cylinder and is capped at 1. For example,
                                                                        // maxR 60000, ray distance 59000 and dist 3,000,000
                                                                        // give sqrt(30 × 1000 / 3,000,000) = 0.1. The factor
                                                                        // stored in the next lines is therefore 0.9.
                                                                        float aux2 = (float)Math.Sqrt(30 * (S[n].Modules[o].maxR - aux) / dist);
                                                                        if (aux2 > 1)
                                                                        { aux2 = 1; }
                                                                        // Appends the light index to Dt and the factor 1 -
                                                                        // aux2 to Idt in the same step, keeping the two
                                                                        // lists index-aligned. LightApp and AtmColor
                                                                        // multiply by each Idt entry whose matching Dt entry
                                                                        // equals the light they are processing, so several
                                                                        // occluders multiply together.
                                                                        P.Dt.GenerateDT(lignum);
                                                                        P.Idt.GenerateDT(1 - aux2);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // DeltaR and DeltaZ are the half-widths of the two asteroid populations around the
            // ring anchor. DeltaR also widens the band that decides whether ring handling runs.
            // Each (rnd - rnd) × Delta offset falls between -Delta and +Delta and clusters toward
            // zero.
            float DeltaR = 130000, DeltaZ = 30000;
            for (int i = 1; i < N; i++)
            {
                for (int j = 0; j < S[i].M_Count; j++)
                {
                    if (S[i].Modules[j].Anell.Exist == true)
                    {
                        // Anells and Trn_a are shorthand for the module's ring data and frame. All
                        // position writes below go through these names.
                        Rings Anells = S[i].Modules[j].Anell;
                        Axis Trn_a = S[i].Modules[j].Trn;

                        // Actualiza la posición del anillo
                        Anells.aX = Trn_a.CX + Anells.PX * Trn_a.DAX + Anells.PZ * Trn_a.DCX;
                        // Only PX and PZ are used, along the DA and DC axes, so the anchor aX, aY,
                        // aZ always lies in the ring plane. PY does not move the anchor; it only
                        // feeds the Invert flag and the visibility test.
                        Anells.aY = Trn_a.CY + Anells.PX * Trn_a.DAY + Anells.PZ * Trn_a.DCY;
                        Anells.aZ = Trn_a.CZ + Anells.PX * Trn_a.DAZ + Anells.PZ * Trn_a.DCZ;
                        // Invert follows the sign of PY. For example, PY = -200 sets Invert to
                        // true, and the ring triangle branch then swaps the first two vertices of
                        // each triangle so the winding follows the side PY is on.
                        if (Anells.PY > 0)
                        { Anells.Invert = false; }
                        else
                        { Anells.Invert = true; }

                        // si se pasa, lo devuelve a una posición aceptable (esto pasa en el mapa centrado en un módulo)
                        float DisToCent = (float)Math.Sqrt(Anells.PX * Anells.PX + Anells.PZ * Anells.PZ);
                        // Ring handling runs only when the radial distance lies in the ring band
                        // widened by DeltaR on both sides. For example, RingRange1 500000 and
                        // RingRange2 800000 give the window 370000 to 930000.
                        if (DisToCent > Anells.RingRange1 - DeltaR & DisToCent < Anells.RingRange2 + DeltaR)
                        {
                            float aux1, aux2;
                            // Clamps the radius into RingRange1 to RingRange2 while keeping the
                            // direction. For example, PX 400000 and PZ 0 give DisToCent 400000,
                            // below RingRange1 500000, so the point moves to PX 500000 and PZ 0.
                            if (DisToCent < Anells.RingRange1)
                            {
                                aux1 = (float)Anells.PX / DisToCent;
                                aux2 = (float)Anells.PZ / DisToCent;
                                Anells.PX = aux1 * Anells.RingRange1;
                                Anells.PZ = aux2 * Anells.RingRange1;
                            }
                            if (DisToCent > Anells.RingRange2)
                            {
                                aux1 = (float)Anells.PX / DisToCent;
                                aux2 = (float)Anells.PZ / DisToCent;
                                Anells.PX = aux1 * Anells.RingRange2;
                                Anells.PZ = aux2 * Anells.RingRange2;
                            }

                            // Definir si los asteroides están cargados en la pantalla
                            if (Math.Abs(Anells.PY) < 150000)
                            {
                                // ViewAsteroids1 keeps the previous state and ViewAsteroids0 takes
                                // the new one, so the checks below can detect a change between
                                // calls. Asteroids count as visible while the offset from the
                                // plane is under 150000 either way.
                                Anells.ViewAsteroids1 = Anells.ViewAsteroids0;
                                Anells.ViewAsteroids0 = true;
                            }
                            else
                            {
                                Anells.ViewAsteroids1 = Anells.ViewAsteroids0;
                                Anells.ViewAsteroids0 = false;
                            }

                            // On a switch from visible to hidden, A_Count becomes 0, so every
                            // asteroid loop later in the method does nothing. The Aster array is
                            // kept, and a later switch back to visible reuses it.
                            if (Anells.ViewAsteroids1 != Anells.ViewAsteroids0 & Anells.ViewAsteroids0 == false)
                            { Space.A_Count = 0; }
                            // On a switch from hidden to visible, the asteroids are either created
                            // once or, when Aster already exists, scattered again around the
                            // current anchor.
                            if (Anells.ViewAsteroids1 != Anells.ViewAsteroids0 & Anells.ViewAsteroids0 == true)
                            {
                                if (Space.Aster == null) // Si no hay cargados asteroides, generarlos ahora
                                {
                                    // A_Count and Aster are reset before any GenerateAsteroid
                                    // call. The loop after generation calls Actualize on as many
                                    // asteroids as A_Count then reports.
                                    Space.A_Count = 0;
                                    Space.Aster = new Asteroid[0];
                                    System.Random rnd = new System.Random();
                                    // First 2500 asteroids are spread up to ±DeltaR along the DA
                                    // and DC ring axes and ±Gruix along DB. Each has Gs = 100 ×
                                    // Gsize in [0, 100) and equal Gcx, Gcy, Gcz from 25 to 35. For
                                    // example, Gsize 0.5 gives Gs 50 and 30 for each of the three.
                                    for (int k = 0; k < 2500; k++)
                                    {
                                        double Dx1 = (rnd.NextDouble() - rnd.NextDouble()) * DeltaR;
                                        double Dy1 = (rnd.NextDouble() - rnd.NextDouble()) * Anells.Gruix;
                                        double Dz1 = (rnd.NextDouble() - rnd.NextDouble()) * DeltaR;
                                        double px = Anells.aX + Trn_a.DAX * Dx1 + Trn_a.DBX * Dy1 + Trn_a.DCX * Dz1;
                                        double py = Anells.aY + Trn_a.DAY * Dx1 + Trn_a.DBY * Dy1 + Trn_a.DCY * Dz1;
                                        double pz = Anells.aZ + Trn_a.DAZ * Dx1 + Trn_a.DBZ * Dy1 + Trn_a.DCZ * Dz1;
                                        float Gsize = (float)rnd.NextDouble();
                                        double Gs = 100 * Gsize;
                                        double Gcx = 25 + Gsize * 10;
                                        double Gcy = 25 + Gsize * 10;
                                        double Gcz = 25 + Gsize * 10;

                                        Space.GenerateAsteroid(px, py, pz, true, false, Gs, 15, 2, Gcx, Gcy, Gcz, new Atmosphere(), new SurfaceFeatures(), new Rings());
                                    }
                                    // Second 2500 sit in the tighter ±DeltaZ spread and are
                                    // smaller: Gs up to 10 and Gcx, Gcy, Gcz from 15 to 25. The
                                    // recycling code below depends on this split, since it treats
                                    // the first half with DeltaR and the second half with DeltaZ.
                                    for (int k = 2500; k < 5000; k++)
                                    {
                                        double Dx1 = (rnd.NextDouble() - rnd.NextDouble()) * DeltaZ;
                                        double Dy1 = (rnd.NextDouble() - rnd.NextDouble()) * Anells.Gruix;
                                        double Dz1 = (rnd.NextDouble() - rnd.NextDouble()) * DeltaZ;
                                        double px = Anells.aX + Trn_a.DAX * Dx1 + Trn_a.DBX * Dy1 + Trn_a.DCX * Dz1;
                                        double py = Anells.aY + Trn_a.DAY * Dx1 + Trn_a.DBY * Dy1 + Trn_a.DCY * Dz1;
                                        double pz = Anells.aZ + Trn_a.DAZ * Dx1 + Trn_a.DBZ * Dy1 + Trn_a.DCZ * Dz1;
                                        float Gsize = (float)rnd.NextDouble();
                                        double Gs = 10 * Gsize;
                                        double Gcx = 15 + Gsize * 10;
                                        double Gcy = 15 + Gsize * 10;
                                        double Gcz = 15 + Gsize * 10;

                                        Space.GenerateAsteroid(px, py, pz, true, false, Gs, 15, 2, Gcx, Gcy, Gcz, new Atmosphere(), new SurfaceFeatures(), new Rings());
                                    }
                                    // Each new asteroid is updated once with the current
                                    // ActualizeVal and the Lpx to Ldz values, right after
                                    // generation.
                                    for (int k = 0; k < Space.A_Count; k++)
                                    { Space.Aster[k].Actualize(Space.ActualizeVal, Space.Lpx, Space.Lpy, Space.Lpz, Space.Ldx, Space.Ldy, Space.Ldz); }
                                }
                                else // Sino, reutilizar los anteriores y reubicar.
                                {
                                    // The reuse path sets A_Count to 5000 directly. It therefore
                                    // requires Aster to hold at least 5000 entries, which the
                                    // generation branch requests with its 5000 GenerateAsteroid
                                    // calls. Only positions are rewritten; sizes from generation
                                    // stay.
                                    System.Random rnd = new System.Random();
                                    Space.A_Count = 5000;
                                    // Half of A_Count, 2500, is scattered with DeltaR and the rest
                                    // with DeltaZ, the same split used at generation.
                                    for (int k = 0; k < Space.A_Count / 2; k++)
                                    {
                                        double Dx1 = (rnd.NextDouble() - rnd.NextDouble()) * DeltaR;
                                        double Dy1 = (rnd.NextDouble() - rnd.NextDouble()) * Anells.Gruix;
                                        double Dz1 = (rnd.NextDouble() - rnd.NextDouble()) * DeltaR;
                                        double px = Anells.aX + Trn_a.DAX * Dx1 + Trn_a.DBX * Dy1 + Trn_a.DCX * Dz1;
                                        double py = Anells.aY + Trn_a.DAY * Dx1 + Trn_a.DBY * Dy1 + Trn_a.DCY * Dz1;
                                        double pz = Anells.aZ + Trn_a.DAZ * Dx1 + Trn_a.DBZ * Dy1 + Trn_a.DCZ * Dz1;
                                        Space.Aster[k].X = px;
                                        Space.Aster[k].Y = py;
                                        Space.Aster[k].Z = pz;
                                    }
                                    for (int k = Space.A_Count / 2; k < Space.A_Count; k++)
                                    {
                                        double Dx1 = (rnd.NextDouble() - rnd.NextDouble()) * DeltaZ;
                                        double Dy1 = (rnd.NextDouble() - rnd.NextDouble()) * Anells.Gruix;
                                        double Dz1 = (rnd.NextDouble() - rnd.NextDouble()) * DeltaZ;
                                        double px = Anells.aX + Trn_a.DAX * Dx1 + Trn_a.DBX * Dy1 + Trn_a.DCX * Dz1;
                                        double py = Anells.aY + Trn_a.DAY * Dx1 + Trn_a.DBY * Dy1 + Trn_a.DCY * Dz1;
                                        double pz = Anells.aZ + Trn_a.DAZ * Dx1 + Trn_a.DBZ * Dy1 + Trn_a.DCZ * Dz1;
                                        Space.Aster[k].X = px;
                                        Space.Aster[k].Y = py;
                                        Space.Aster[k].Z = pz;
                                    }
                                }
                            }
                            // Además, si al mover el anillo también se mueven los asteroides, hay algunos que se tienen que reubicar
                            if (Anells.ViewAsteroids1 == Anells.ViewAsteroids0 & Anells.ViewAsteroids1 & Space.Update)
                            {
                                // Runs only while asteroids stayed visible and an update is in
                                // progress. Each asteroid's offset (anchor minus asteroid) is
                                // expressed along the ring axes, and any asteroid that has drifted
                                // out of its box is moved back inside, so the field follows the
                                // anchor.
                                System.Random rnd = new System.Random();
                                for (int k = 0; k < Space.A_Count / 2; k++)
                                {
                                    double distax = Anells.aX - Space.Aster[k].X;
                                    double distay = Anells.aY - Space.Aster[k].Y;
                                    double distaz = Anells.aZ - Space.Aster[k].Z;

                                    // Dax, Day and Daz are dot products of the offset with the DA,
                                    // DB and DC axes, i.e. the offset in ring coordinates. The
                                    // asteroid lies at anchor minus Dax along DA, and likewise for
                                    // the other two axes.
                                    double Dax = distax * Trn_a.DAX + distay * Trn_a.DAY + distaz * Trn_a.DAZ;
                                    double Day = distax * Trn_a.DBX + distay * Trn_a.DBY + distaz * Trn_a.DBZ;
                                    double Daz = distax * Trn_a.DCX + distay * Trn_a.DCY + distaz * Trn_a.DCZ;

                                    // Moving by the offset returns the asteroid to the anchor, and
                                    // the added random part places it up to 2 × DeltaR beyond. For
                                    // example, Dax 150000 and random 0.25 give 215000, so the
                                    // asteroid ends 65000 past the anchor along DA.
                                    if (Dax > DeltaR)
                                    {
                                        Dax = Dax + DeltaR * 2 * rnd.NextDouble();
                                        Space.Aster[k].X += Dax * Trn_a.DAX;
                                        Space.Aster[k].Y += Dax * Trn_a.DAY;
                                        Space.Aster[k].Z += Dax * Trn_a.DAZ;
                                    }

                                    // Here the random part shrinks the move instead. For example,
                                    // Dax -150000 with random 0.25 gives -85000, so an asteroid
                                    // 150000 along DA from the anchor moves to 65000.
                                    if (Dax < -DeltaR)
                                    {
                                        Dax = Dax + DeltaR * 2 * rnd.NextDouble();
                                        Space.Aster[k].X += Dax * Trn_a.DAX;
                                        Space.Aster[k].Y += Dax * Trn_a.DAY;
                                        Space.Aster[k].Z += Dax * Trn_a.DAZ;
                                    }

                                    if (Daz > DeltaR)
                                    {
                                        Daz = Daz + DeltaR * 2 * rnd.NextDouble();
                                        Space.Aster[k].X += Daz * Trn_a.DCX;
                                        Space.Aster[k].Y += Daz * Trn_a.DCY;
                                        Space.Aster[k].Z += Daz * Trn_a.DCZ;
                                    }

                                    if (Daz < -DeltaR)
                                    {
                                        Daz = Daz + DeltaR * 2 * rnd.NextDouble();
                                        Space.Aster[k].X += Daz * Trn_a.DCX;
                                        Space.Aster[k].Y += Daz * Trn_a.DCY;
                                        Space.Aster[k].Z += Daz * Trn_a.DCZ;
                                    }

                                    // Moving by Day returns the asteroid to the ring plane, and
                                    // the extra (rnd - rnd) × Gruix places it within ±Gruix of
                                    // that plane again.
                                    if (Math.Abs(Day) > Anells.Gruix)
                                    {
                                        Day = Day + (rnd.NextDouble() - rnd.NextDouble()) * Anells.Gruix;
                                        Space.Aster[k].X += Day * Trn_a.DBX;
                                        Space.Aster[k].Y += Day * Trn_a.DBY;
                                        Space.Aster[k].Z += Day * Trn_a.DBZ;
                                    }
                                }
                                // Second half: same recycling rules as the first half, with DeltaZ
                                // as the box half-width.
                                for (int k = Space.A_Count / 2; k < Space.A_Count; k++)
                                {
                                    double distax = Anells.aX - Space.Aster[k].X;
                                    double distay = Anells.aY - Space.Aster[k].Y;
                                    double distaz = Anells.aZ - Space.Aster[k].Z;

                                    double Dax = distax * Trn_a.DAX + distay * Trn_a.DAY + distaz * Trn_a.DAZ;
                                    double Day = distax * Trn_a.DBX + distay * Trn_a.DBY + distaz * Trn_a.DBZ;
                                    double Daz = distax * Trn_a.DCX + distay * Trn_a.DCY + distaz * Trn_a.DCZ;

                                    if (Dax > DeltaZ)
                                    {
                                        Dax = Dax + DeltaZ * 2 * rnd.NextDouble();
                                        Space.Aster[k].X += Dax * Trn_a.DAX;
                                        Space.Aster[k].Y += Dax * Trn_a.DAY;
                                        Space.Aster[k].Z += Dax * Trn_a.DAZ;
                                    }

                                    if (Dax < -DeltaZ)
                                    {
                                        Dax = Dax + DeltaZ * 2 * rnd.NextDouble();
                                        Space.Aster[k].X += Dax * Trn_a.DAX;
                                        Space.Aster[k].Y += Dax * Trn_a.DAY;
                                        Space.Aster[k].Z += Dax * Trn_a.DAZ;
                                    }

                                    if (Daz > DeltaZ)
                                    {
                                        Daz = Daz + DeltaZ * 2 * rnd.NextDouble();
                                        Space.Aster[k].X += Daz * Trn_a.DCX;
                                        Space.Aster[k].Y += Daz * Trn_a.DCY;
                                        Space.Aster[k].Z += Daz * Trn_a.DCZ;
                                    }

                                    if (Daz < -DeltaZ)
                                    {
                                        Daz = Daz + DeltaZ * 2 * rnd.NextDouble();
                                        Space.Aster[k].X += Daz * Trn_a.DCX;
                                        Space.Aster[k].Y += Daz * Trn_a.DCY;
                                        Space.Aster[k].Z += Daz * Trn_a.DCZ;
                                    }

                                    if (Math.Abs(Day) > Anells.Gruix)
                                    {
                                        Day = Day + (rnd.NextDouble() - rnd.NextDouble()) * Anells.Gruix;
                                        Space.Aster[k].X += Day * Trn_a.DBX;
                                        Space.Aster[k].Y += Day * Trn_a.DBY;
                                        Space.Aster[k].Z += Day * Trn_a.DBZ;
                                    }
                                }
                            }
                        }
                    }

                    // Bd and Be are filled in step with a ship index n and a module index o. Each
                    // pair names one Projected module with an atmosphere near module j; the loop
                    // includes ship 0 and ship i itself. Ring modules collect no neighbours.
                    DataList Bd = new DataList();
                    DataList Be = new DataList();
                    for (int n = 0; n < N; n++)
                    {
                        if (S[i].Modules[j].Anell.Exist == false)
                        {
                            for (int o = 0; o < Space.Ships[n].M_Count; o++)
                            {
                                if (S[n].Modules[o].Projected & Space.Ships[n].Modules[o].Atmos.Exist)
                                {
                                    // The distance is measured from module j's centre to ship n's
                                    // centre S[n].X to Z, not to module o's own centre.
                                    double dist = Math.Sqrt(Math.Pow(S[i].Modules[j].X - S[n].X, 2) + Math.Pow(S[i].Modules[j].Y - S[n].Y, 2) + Math.Pow(S[i].Modules[j].Z - S[n].Z, 2));
                                    // A pair qualifies when that distance is below both modules'
                                    // maxR plus module o's AtmRange. For example, 1000 + 6000 +
                                    // 500 gives a threshold of 7500.
                                    if (dist < S[i].Modules[j].maxR + Space.Ships[n].Modules[o].maxR + Space.Ships[n].Modules[o].Atmos.AtmRange)
                                    {
                                        Bd.GenerateDT(n);
                                        Be.GenerateDT(o);
                                    }
                                }
                            }
                        }
                    }

                    // D
                    if (!S[i].Modules[j].Projected & Space.Update2)
                    {
                        // Runs for non-projected modules on Update2 calls. Every vertex's colours
                        // are restored from the originals first, so earlier tints never compound.
                        // The vertex is then tinted by the nearest listed atmosphere it lies
                        // inside.
                        if (S[i].Modules[j].PList != null)
                        {
                            for (int k = 0; k < S[i].Modules[j].PList.GetLength(0); k++)
                            {
                                for (int l = 0; l < S[i].Modules[j].PList[k].GetLength(0); l++)
                                {
                                    Point3D Tri = S[i].Modules[j].PList[k][l];
                                    Color Aux4 = Color.Empty;
                                    float Aux5 = 0;

                                    // Resetting to the originals before blending means each pass
                                    // starts from the source colours rather than from last frame's
                                    // result.
                                    Tri.ShadowColor = Tri.ShadowColorOriginal;
                                    Tri.Color = Tri.Color_Orig;

                                    if (Bd.List != null)
                                    {
                                        double dist = 0;
                                        int is1 = -1;
                                        float AtmR = 0;
                                        float vis = 0;
                                        for (int m = 0; m < Bd.List.Length; m++)
                                        {
                                            int n = Bd.List[m];
                                            int ii = Be.List[m];

                                            if (Space.Ships[n].Modules[ii].Anell.Exist == false)
                                            {
                                                double dist1 = Space.Ships[n].Modules[ii].SurfDist1(Tri.X, Tri.Y, Tri.Z, 0);
                                                // Keeps the closest surface among the listed
                                                // modules, and only within that module's AtmRange.
                                                // dist == 0 stands for "nothing chosen yet", so a
                                                // first candidate is always accepted when inside
                                                // range.
                                                if ((dist > dist1 | dist == 0) & dist1 < Space.Ships[n].Modules[ii].Atmos.AtmRange)
                                                {
                                                    is1 = n;
                                                    dist = dist1;
                                                    Aux4 = AtmColor(Tri, Space.Ships[n].Modules[ii]);
                                                    // Tint strength falls off linearly from 1 at the
                                                    // surface to 0 at the atmosphere edge. For example,
                                                    // AtmRange 6000 and distance 1500 give 0.75.
                                                    Aux5 = (float)(1 - dist1 / Space.Ships[n].Modules[ii].Atmos.AtmRange);
                                                    vis = Space.Ships[n].Modules[ii].Atmos.ViewRange;
                                                    AtmR = Space.Ships[n].Modules[ii].Atmos.AtmRange;
                                                    if (Aux5 > 1) { Aux5 = 1; }
                                                    if (Aux5 < 0) { Aux5 = 0; }
                                                    // When ViewRange is positive, the strength is scaled
                                                    // by AtmRange × 3 / ViewRange, capped to 0..1. For
                                                    // example, AtmRange 6000 and ViewRange 36000 give
                                                    // 0.5, turning 0.75 into 0.375.
                                                    float Aux6 = 1;
                                                    if (vis > 0)
                                                    {
                                                        Aux6 = AtmR * 3 / vis;
                                                        if (Aux6 > 1) { Aux6 = 1; }
                                                        if (Aux6 < 0) { Aux6 = 0; }
                                                        Aux5 = Aux5 * Aux6;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // These module fields are overwritten for every vertex, so
                                    // after the loop they hold the last vertex's values.
                                    S[i].Modules[j].IntAt2 = Aux5;
                                    S[i].Modules[j].AtmColor = Aux4.ToArgb();
                                    // Blends with factor 1 - Aux5. When no atmosphere qualified,
                                    // Aux5 stays 0 and Aux4 stays Color.Empty.
                                    Tri.ShadowColor = SkyCol;
                                    Tri.Color = new ColorOp().SumColF(Tri.Color, Aux4.ToArgb(), 1 - Aux5).ToArgb();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Covers Projected modules, plus non-projected ones on calls where Update2
                        // is false. Vertex data changes only on update calls or while the rh check
                        // is below 30, and then only for vertices matching Step unless
                        // ActualizeVal is 0.
                        if (Space.Update | S[i].Modules[j].rh < 30)
                        {
                            if (S[i].Modules[j].PList != null)
                            {
                                for (int k = 0; k < S[i].Modules[j].PList.GetLength(0); k++)
                                {
                                    for (int l = 0; l < S[i].Modules[j].PList[k].GetLength(0); l++)
                                    {
                                        if (S[i].Modules[j].PList[k][l].Id == Step | Space.ActualizeVal == 0 | S[i].Modules[j].rh < 30)
                                        {
                                            Point3D PT1 = S[i].Modules[j].PList[k][l];
                                            Color Aux4 = Color.Empty;

                                            // Restoring the original shadow colour and marking the
                                            // vertex visible come first, so the branches below
                                            // always start from known values.
                                            PT1.ShadowColor = PT1.ShadowColorOriginal;
                                            PT1.Visible = true;

                                            double Aux8 = 0;
                                            if (Bd.List != null)
                                            {
                                                double dist = 0;
                                                int is1 = -1;
                                                float AtmR = 0;
                                                float vis = 0;
                                                for (int m = 0; m < Bd.List.Length; m++)
                                                {
                                                    int n = Bd.List[m];
                                                    int ii = Be.List[m];

                                                    if (S[n].Modules[ii].Projected)
                                                    {
                                                        if (Space.Ships[n].Modules[ii].Anell.Exist == false & Space.Ships[n].Modules[ii].Atmos.Exist)
                                                        {
                                                            double dist6 = Space.Ships[n].Modules[ii].SurfDist1(PT1.X, PT1.Y, PT1.Z, 0);
                                                            float dist5 = Space.Ships[n].Modules[ii].AtmDist1(PT1.X, PT1.Y, PT1.Z);
                                                            if ((dist > dist6 | dist == 0) & dist6 < Space.Ships[n].Modules[ii].Atmos.AtmRange)
                                                            {
                                                                is1 = n;
                                                                dist = dist6;
                                                                Aux4 = AtmColor(PT1, Space.Ships[n].Modules[ii]);
                                                                Aux8 = (float)(1 - dist6 / dist5);
                                                                vis = Space.Ships[n].Modules[ii].Atmos.ViewRange;
                                                                AtmR = dist5;
                                                                if (Aux8 > 1) { Aux8 = 1; }
                                                                if (Aux8 < 0) { Aux8 = 0; }
                                                                float Aux6 = 1;
                                                                if (vis > 0)
                                                                {
                                                                    Aux6 = AtmR * 3 / vis;
                                                                    if (Aux6 > 1) { Aux6 = 1; }
                                                                    if (Aux6 < 0) { Aux6 = 0; }
                                                                    Aux8 = Aux8 * Aux6;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Ships other than Fi, and all ring modules, use
                                            // SkyCol as shadow colour. Ship Fi's non-ring modules
                                            // instead blend their original shadow colour with
                                            // black at 0.5.
                                            if (i != Fi | S[i].Modules[j].Anell.Exist)
                                            {
                                                PT1.ShadowColor = SkyCol;
                                            }
                                            else
                                            {
                                                PT1.ShadowColor = Op.SumColF(PT1.ShadowColorOriginal, Color.Black.ToArgb(), 0.5f).ToArgb();
                                            }
                                            PT1.Color = PT1.Color_Orig;

                                            // The vertex's own atmosphere colour is recomputed
                                            // only for modules with an atmosphere; other vertices
                                            // keep their previous AtmColor.
                                            if (S[i].Modules[j].Atmos.Exist) { PT1.AtmColor = AtmColor(PT1, S[i].Modules[j]).ToArgb(); }
                                            if (!Fog)
                                            {
                                                // Without fog, Atm_dist is the path length from
                                                // AtmosfericCal scaled by 1 - SrfAlt/AtmAlt. For
                                                // example, SrfAlt 1000 and AtmAlt 4000 give 0.75.
                                                // Vertices above the atmosphere, and ring or airless
                                                // modules, get 0.
                                                if (S[i].Modules[j].Atmos.Exist & S[i].Modules[j].Anell.Exist == false & PT1.SrfAlt < PT1.AtmAlt)
                                                {
                                                    float aux3 = 1 - (float)(PT1.SrfAlt / PT1.AtmAlt);
                                                    PT1.Atm_dist = (float)AtmosfericCal(PT1.X, PT1.Y, PT1.Z, S[i].X, S[i].Y, S[i].Z, Trn_p.CX, Trn_p.CY, Trn_p.CZ, S[i].Modules[j].maxR, S[i].Modules[j].Atmos.AtmRange) * aux3;
                                                }
                                                else
                                                { PT1.Atm_dist = 0; }
                                            }
                                            else
                                            {
                                                // With fog on other ships, Atm_dist follows the same
                                                // rule as above, and Fog_dist is the AtmosfericCal
                                                // path divided by 3.
                                                if (i != Fi)
                                                {
                                                    if (S[i].Modules[j].Atmos.Exist & S[i].Modules[j].Anell.Exist == false & PT1.SrfAlt < PT1.AtmAlt)
                                                    {
                                                        float aux3 = 1 - (float)(PT1.SrfAlt / PT1.AtmAlt);
                                                        PT1.Atm_dist = (float)AtmosfericCal(PT1.X, PT1.Y, PT1.Z, S[i].X, S[i].Y, S[i].Z, Trn_p.CX, Trn_p.CY, Trn_p.CZ, S[i].Modules[j].maxR, S[i].Modules[j].Atmos.AtmRange) * aux3;
                                                    }
                                                    else
                                                    { PT1.Atm_dist = 0; }
                                                    // This call repeats the arguments of the Atm_dist
                                                    // calculation above, so Fog_dist is that unscaled
                                                    // path length divided by 3.
                                                    PT1.Fog_dist = (float)AtmosfericCal(PT1.X, PT1.Y, PT1.Z, S[i].X, S[i].Y, S[i].Z, Trn_p.CX, Trn_p.CY, Trn_p.CZ, S[i].Modules[j].maxR, S[i].Modules[j].Atmos.AtmRange) / 3f;
                                                }
                                                else
                                                {
                                                    // On ship Fi under fog, a vertex below the
                                                    // atmosphere top takes the straight distance to the
                                                    // camera as Fog_dist. Atm_dist is that distance
                                                    // scaled by the same altitude factor.
                                                    if (PT1.SrfAlt < PT1.AtmAlt)
                                                    {
                                                        float aux3 = (1 - (float)(PT1.SrfAlt / PT1.AtmAlt));
                                                        double dx = Trn_p.CX - PT1.X;
                                                        double dy = Trn_p.CY - PT1.Y;
                                                        double dz = Trn_p.CZ - PT1.Z;
                                                        double dist1 = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                                                        PT1.Fog_dist = (float)dist1;
                                                        PT1.Atm_dist = (float)dist1 * aux3;
                                                    }
                                                    else
                                                    {
                                                        // Above the atmosphere top, the altitude factor
                                                        // comes from the camera's own surface distance.
                                                        // AtmosfericCal is called with the camera and vertex
                                                        // positions swapped, so the path is measured from
                                                        // the camera side.
                                                        double distr = S[i].Modules[j].SurfDist1(Trn_p.CX, Trn_p.CY, Trn_p.CZ, 0);
                                                        float aux3 = (1 - (float)(distr / PT1.AtmAlt));
                                                        PT1.Fog_dist = (float)AtmosfericCal(Trn_p.CX, Trn_p.CY, Trn_p.CZ, S[i].X, S[i].Y, S[i].Z, PT1.X, PT1.Y, PT1.Z, S[i].Modules[j].maxR, S[i].Modules[j].Atmos.AtmRange) * aux3;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // E
            for (int i = 1; i < N; i++)
            {
                // Lighting and triangle emission. The branch depends on Projected and, for
                // projected modules, on the star flag: non-projected modules use the row mesh,
                // stars and other projected modules use a grid.
                for (int j = 0; j < S[i].M_Count; j++)
                {
                    if (!S[i].Modules[j].Projected)
                    {
                        if (S[i].Modules[j].Anell.Exist == false)
                        {
                            // Light and fog are reapplied only on Update2 calls; otherwise these
                            // vertices keep last call's colours while their triangles are still
                            // refreshed below.
                            if (Space.Update2)
                            {
                                if (S[i].Modules[j].PList != null)
                                {
                                    for (int k = 0; k < S[i].Modules[j].PList.GetLength(0); k++)
                                    {
                                        for (int l = 0; l < S[i].Modules[j].PList[k].GetLength(0); l++)
                                        {
                                            Point3D PT1 = S[i].Modules[j].PList[k][l];
                                            LightApp(PT1, S[i].Modules[j], 0);
                                            if (Fog == true)
                                            { FogApp(PT1, Range, IntA, FogCol); }
                                        }
                                    }
                                }
                            }

                            // The mesh is a stack of rows split into four sides. For row k in the
                            // first loop, Num equals k, so row 0 is a single apex and row k holds
                            // 4 × k points. With LimH = 2 the rows hold 1, 4, 8, 4 and 1 points,
                            // and row 2 × LimH is the opposite apex.
                            int LimH = (int)(S[i].Modules[j].h / 2 - 0.5);
                            for (int k = 0; k < LimH; k++)
                            {
                                int sk = k - LimH;
                                int Num = LimH - Math.Abs(sk);

                                // Row 0 is the apex. It forms four triangles with consecutive
                                // points of row 1, and index 4 wraps to 0 to close the fan.
                                if (Num == 0)
                                {
                                    int m = 0;
                                    int m1 = k + 1;
                                    for (int l = 0; l < 4; l++)
                                    {
                                        m = l;
                                        int n1 = m + 1;
                                        if (n1 == 4) { n1 = 0; }
                                        Point3D P0 = S[i].Modules[j].PList[k][0];
                                        Point3D P1 = S[i].Modules[j].PList[m1][m];
                                        Point3D P2 = S[i].Modules[j].PList[m1][n1];
                                        if (Space.Update2)
                                        { D3DFunctions.GenerateTrs1(P0, P1, P2); }
                                        else
                                        { D3DFunctions.UpdateTrs1(P0, P1, P2); }
                                    }
                                }
                                else
                                {
                                    // Each side l covers Num edges on row k and Num + 1 on row k +
                                    // 1, so it emits 2 × Num + 1 triangles. For example, k = 1
                                    // gives three per side: (1[0], 2[0], 2[1]), (1[0], 2[1], 1[1])
                                    // and (1[1], 2[1], 2[2]).
                                    for (int l = 0; l < 4; l++)
                                    {
                                        for (int n = 0; n < Num; n++)
                                        {
                                            // The extra triangle at the start of each side fills
                                            // the gap left by the next row having one more point
                                            // per side.
                                            if (n == 0)
                                            {
                                                int m = l * (Num) + n;
                                                int m1 = l * (Num + 1) + n;
                                                int m2 = k + 1;
                                                int n1 = m + 1;
                                                int n2 = m1 + 1;
                                                if (n1 == S[i].Modules[j].PList[k].Length) { n1 = 0; }
                                                if (n2 == S[i].Modules[j].PList[m2].Length) { n2 = 0; }

                                                Point3D P0 = S[i].Modules[j].PList[k][m];
                                                Point3D P1 = S[i].Modules[j].PList[m2][m1];
                                                Point3D P2 = S[i].Modules[j].PList[m2][n2];
                                                if (Space.Update2)
                                                { D3DFunctions.GenerateTrs1(P0, P1, P2); }
                                                else
                                                { D3DFunctions.UpdateTrs1(P0, P1, P2); }
                                            }

                                            // m3 indexes row k (4 × Num points) and m4 indexes row
                                            // k + 1 (4 × (Num + 1) points).
                                            int m3 = l * (Num) + n;
                                            int m4 = l * (Num + 1) + n;
                                            int m5 = k + 1;
                                            int n3 = m3 + 1;
                                            int n4 = m4 + 1;
                                            int n5 = m4 + 2;
                                            if (n3 == S[i].Modules[j].PList[k].Length) { n3 = 0; }
                                            if (n4 == S[i].Modules[j].PList[m5].Length) { n4 = 0; }
                                            // n5 can pass the row end by up to two. For example,
                                            // on row 2 (8 points) at l = 3 and n = 0, n5 = 8 wraps
                                            // to 0.
                                            if (n5 >= S[i].Modules[j].PList[m5].Length) { n5 = n5 - S[i].Modules[j].PList[m5].Length; }

                                            // The Generate and Update calls are issued in the same
                                            // order under both flags, so the triangle sequence is
                                            // identical whichever one runs.
                                            Point3D aP0 = S[i].Modules[j].PList[k][m3];
                                            Point3D aP1 = S[i].Modules[j].PList[m5][n4];
                                            Point3D aP2 = S[i].Modules[j].PList[k][n3];
                                            if (Space.Update2)
                                            { D3DFunctions.GenerateTrs1(aP0, aP1, aP2); }
                                            else
                                            { D3DFunctions.UpdateTrs1(aP0, aP1, aP2); }

                                            // The second triangle of the pair shares the edge from
                                            // row k[n3] to row k+1[n4] with the first, completing
                                            // the quad between the two rows.
                                            Point3D aP3 = S[i].Modules[j].PList[k][n3];
                                            Point3D aP4 = S[i].Modules[j].PList[m5][n4];
                                            Point3D aP5 = S[i].Modules[j].PList[m5][n5];
                                            if (Space.Update2)
                                            { D3DFunctions.GenerateTrs1(aP3, aP4, aP5); }
                                            else
                                            { D3DFunctions.UpdateTrs1(aP3, aP4, aP5); }
                                        }
                                    }
                                }
                            }
                            // Second half of the mesh: row k links to row k - 1, which has one
                            // more point per side, and Num shrinks back to 0 at the last row.
                            for (int k = LimH + 1; k < S[i].Modules[j].h; k++)
                            {
                                int sk = k - LimH;
                                int Num = LimH - Math.Abs(sk);

                                if (Num == 0)
                                {
                                    int m = 0;
                                    int m1 = k - 1;
                                    for (int l = 0; l < 4; l++)
                                    {
                                        m = l;
                                        int n1 = m + 1;
                                        if (n1 == 4) { n1 = 0; }
                                        Point3D P0 = S[i].Modules[j].PList[k][0];
                                        Point3D P1 = S[i].Modules[j].PList[m1][m];
                                        Point3D P2 = S[i].Modules[j].PList[m1][n1];
                                        // The second and third vertices are swapped in this half.
                                        // This keeps the winding matching the first half even
                                        // though the lower row is now the neighbour.
                                        if (Space.Update2)
                                        { D3DFunctions.GenerateTrs1(P0, P2, P1); }
                                        else
                                        { D3DFunctions.UpdateTrs1(P0, P2, P1); }
                                    }
                                }
                                else
                                {
                                    for (int l = 0; l < 4; l++)
                                    {
                                        for (int n = 0; n < Num; n++)
                                        {
                                            if (n == 0)
                                            {
                                                int m = l * (Num) + n;
                                                int m1 = l * (Num + 1) + n;
                                                int m2 = k - 1;
                                                int n1 = m + 1;
                                                int n2 = m1 + 1;
                                                if (n1 == S[i].Modules[j].PList[k].Length) { n1 = 0; }
                                                if (n2 == S[i].Modules[j].PList[m2].Length) { n2 = 0; }

                                                Point3D P0 = S[i].Modules[j].PList[k][m];
                                                Point3D P1 = S[i].Modules[j].PList[m2][m1];
                                                Point3D P2 = S[i].Modules[j].PList[m2][n2];
                                                if (Space.Update2)
                                                { D3DFunctions.GenerateTrs1(P0, P2, P1); }
                                                else
                                                { D3DFunctions.UpdateTrs1(P0, P2, P1); }
                                            }

                                            int m3 = l * (Num) + n;
                                            int m4 = l * (Num + 1) + n;
                                            int m5 = k - 1;
                                            int n3 = m3 + 1;
                                            int n4 = m4 + 1;
                                            int n5 = m4 + 2;
                                            if (n3 == S[i].Modules[j].PList[k].Length) { n3 = 0; }
                                            if (n4 == S[i].Modules[j].PList[m5].Length) { n4 = 0; }
                                            if (n5 >= S[i].Modules[j].PList[m5].Length) { n5 = n5 - S[i].Modules[j].PList[m5].Length; }

                                            Point3D aP0 = S[i].Modules[j].PList[k][m3];
                                            Point3D aP1 = S[i].Modules[j].PList[m5][n4];
                                            Point3D aP2 = S[i].Modules[j].PList[k][n3];
                                            if (Space.Update2)
                                            { D3DFunctions.GenerateTrs1(aP0, aP2, aP1); }
                                            else
                                            { D3DFunctions.UpdateTrs1(aP0, aP2, aP1); }

                                            Point3D aP3 = S[i].Modules[j].PList[k][n3];
                                            Point3D aP4 = S[i].Modules[j].PList[m5][n4];
                                            Point3D aP5 = S[i].Modules[j].PList[m5][n5];
                                            if (Space.Update2)
                                            { D3DFunctions.GenerateTrs1(aP3, aP5, aP4); }
                                            else
                                            { D3DFunctions.UpdateTrs1(aP3, aP5, aP4); }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Star modules on a Projected branch: vertex colours change only on update
                        // calls or while the rh check is below 30, but their grid triangles are
                        // sent on every call.
                        if (S[i].Modules[j].star)
                        {
                            if (Space.Update | S[i].Modules[j].rh < 30)
                            {
                                if (S[i].Modules[j].PList != null)
                                {
                                    for (int k = 0; k < S[i].Modules[j].PList.GetLength(0); k++)
                                    {
                                        for (int l = 0; l < S[i].Modules[j].PList[k].GetLength(0); l++)
                                        {
                                            Point3D PT1 = S[i].Modules[j].PList[k][l];

                                            // Vertices with Horizon above 0.7 take SkyCol with
                                            // alpha 0. The rest take the surface colour ColL at
                                            // full alpha.
                                            if (PT1.Id == Step | Space.ActualizeVal == 0 | S[i].Modules[j].rh < 30)
                                            {
                                                if (PT1.Horizon > 0.7)
                                                { PT1.Color = Color.FromArgb(0, Color.FromArgb(SkyCol)).ToArgb(); }
                                                else
                                                { PT1.Color = Color.FromArgb(255, S[i].Modules[j].Surf.ColL).ToArgb(); }
                                            }

                                            // Sits outside the Step test, so when cloudy every
                                            // vertex of the star gets fog on each update, not just
                                            // the ones selected by Step.
                                            if (Cloudy == true)
                                            { FogApp(PT1, Range, IntA, FogCol); }
                                        }
                                    }
                                }
                            }

                            if (S[i].Modules[j].PList != null)
                            {
                                // PList is treated as a rectangular grid, and each cell (k, l)
                                // becomes two triangles. The -1 bounds keep k + 1 and l + 1 in
                                // range. For example, a 3 × 3 grid has 2 × 2 cells and yields 8
                                // triangles.
                                for (int k = 0; k < S[i].Modules[j].PList.GetLength(0) - 1; k++)
                                {
                                    for (int l = 0; l < S[i].Modules[j].PList[k].GetLength(0) - 1; l++)
                                    {
                                        Point3D P0 = S[i].Modules[j].PList[k + 1][l];
                                        Point3D P1 = S[i].Modules[j].PList[k][l];
                                        Point3D P2 = S[i].Modules[j].PList[k][l + 1];
                                        if (Space.ActualizeVal == 0)
                                        { D3DFunctions.GenerateTrs3(P0, P1, P2); }
                                        else
                                        { D3DFunctions.UpdateTrs3(P0, P1, P2); }

                                        Point3D P3 = S[i].Modules[j].PList[k][l + 1];
                                        Point3D P4 = S[i].Modules[j].PList[k + 1][l + 1];
                                        Point3D P5 = S[i].Modules[j].PList[k + 1][l];
                                        if (Space.ActualizeVal == 0)
                                        { D3DFunctions.GenerateTrs3(P3, P4, P5); }
                                        else
                                        { D3DFunctions.UpdateTrs3(P3, P4, P5); }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Other projected modules: shading runs on full refreshes, update
                            // calls or while the rh check is below 30. It then follows the Step
                            // selection like the other branches.
                            if (Space.ActualizeVal == 0 | Space.Update | S[i].Modules[j].rh < 30)
                            {
                                if (S[i].Modules[j].PList != null)
                                {
                                    for (int k = 0; k < S[i].Modules[j].PList.GetLength(0); k++)
                                    {
                                        for (int l = 0; l < S[i].Modules[j].PList[k].GetLength(0); l++)
                                        {
                                            if (S[i].Modules[j].PList[k][l].Id == Step | Space.ActualizeVal == 0 | S[i].Modules[j].rh < 30)
                                            {
                                                Point3D PT1 = S[i].Modules[j].PList[k][l];

                                                // The normal is normalised before LightApp, which
                                                // normalises it again itself.
                                                PT1.NormalizeVect();
                                                LightApp(PT1, S[i].Modules[j], 0);

                                                if (PT1.Horizon > 0 & S[i].Modules[j].Atmos.Exist)
                                                {
                                                    float Aux8 = 0;
                                                    // Añadimos una atmosfera artifical que da más visibilidad cerca de la estrella
                                                    // Esto y el siguiente un poco más abajo
                                                    if (PT1.Horizon != 1 | Fog)
                                                    {
                                                        // The glow is the vertex's atmosphere colour scaled
                                                        // by AtmDens clamped to 0..1. For example, AtmDens
                                                        // 0.5 turns (200, 100, 50) into (100, 50, 25); alpha
                                                        // is kept.
                                                        Aux8 = PT1.AtmDens;
                                                        if (Aux8 > 1) { Aux8 = 1; }
                                                        if (Aux8 < 0) { Aux8 = 0; }
                                                        Color Aux6 = Color.FromArgb(PT1.AtmColor);
                                                        PT1.Color = Color.FromArgb(Aux6.A, (int)(Aux6.R * Aux8), (int)(Aux6.G * Aux8), (int)(Aux6.B * Aux8)).ToArgb();
                                                    }
                                                    else
                                                    { PT1.Color = SkyCol; }
                                                }

                                                // Blends toward the atmosphere colour by 1 -
                                                // Atm_dist / (ViewRange + 1). The + 1 keeps a
                                                // ViewRange of 0 from dividing by zero. For example,
                                                // Atm_dist 2000 and ViewRange 9999 give 0.2, so the
                                                // factor is 0.8.
                                                if (i != Fi | Fog == false)
                                                {
                                                    float Aux5 = PT1.Atm_dist / (PT1.ViewRange + 1);
                                                    if (Aux5 > 1) { Aux5 = 1; }
                                                    if (Aux5 < 0) { Aux5 = 0; }
                                                    Aux5 = (float)(1 - Aux5);

                                                    PT1.Color = Op.SumColF(PT1.Color, PT1.AtmColor, Aux5).ToArgb();
                                                }

                                                // Ring vertices always get FogApp, whether or not
                                                // fog is on.
                                                if (PT1.Ring)
                                                {
                                                    FogApp(PT1, Range, IntA, FogCol);
                                                }

                                                if (Fog == true)
                                                {
                                                    if (i != Fi | PT1.Ring)
                                                    {

                                                        // Fog colour is SkyCol mixed with FogCol by 1 -
                                                        // IntA.
                                                        int AFm = Op.SumColF(SkyCol, FogCol, 1 - IntA).ToArgb();

                                                        // Factor = 1 - (Fog_dist × 2 / Range) × sqrt(IntA),
                                                        // capped at 1 - IntA and floored at 0. For example,
                                                        // Fog_dist 10000, Range 100000 and IntA 0.25 give 1
                                                        // - 0.2 × 0.5 = 0.9, capped to 0.75.
                                                        float Aux5 = PT1.Fog_dist * 2 / Range;
                                                        Aux5 = (1 - (float)(Aux5 * (float)(Math.Sqrt(IntA))));
                                                        if (Aux5 > (1 - IntA)) { Aux5 = (1 - IntA); }
                                                        if (Aux5 < 0) { Aux5 = 0; }

                                                        // Range / 150000 capped at 1 decides how far the fog
                                                        // colour leans toward the atmosphere colour. For
                                                        // example, Range 75000 gives 0.5.
                                                        float Aux7 = Range / 150000;
                                                        if (Aux7 > 1) { Aux7 = 1; }

                                                        Color AFm2 = Op.SumColF(PT1.AtmColor, AFm, Aux7);

                                                        PT1.Color = Op.SumColF(PT1.Color, AFm2.ToArgb(), Aux5).ToArgb();

                                                        if (Cloudy == true)
                                                        { FogApp(PT1, Range, IntA, FogCol); }
                                                    }
                                                    else
                                                    {
                                                        // For ship Fi's non-ring modules, the fog colour
                                                        // starts from the atmosphere colour instead of
                                                        // SkyCol.
                                                        int AFm = Op.SumColF(PT1.AtmColor, FogCol, 1 - IntA).ToArgb();

                                                        // The divisor is the smaller of ViewRange and Range.
                                                        // For example, Fog_dist 30000, ViewRange 20000 and
                                                        // Range 50000 give 30000 / 3 / 20000 = 0.5, so the
                                                        // factor is 0.5.
                                                        float Aux5 = PT1.ViewRange;

                                                        if (Aux5 > Range) { Aux5 = Range; }
                                                        Aux5 = PT1.Fog_dist / 3f / Aux5;

                                                        if (Aux5 > 1) { Aux5 = 1; }
                                                        if (Aux5 < 0) { Aux5 = 0; }
                                                        Aux5 = (1 - Aux5);

                                                        float Aux7 = Range / 150000;
                                                        if (Aux7 > 1) { Aux7 = 1; }

                                                        Color AFm2 = Op.SumColF(PT1.AtmColor, AFm, Aux7);

                                                        PT1.Color = Op.SumColF(PT1.Color, AFm2.ToArgb(), Aux5).ToArgb();
                                                    }
                                                }

                                                // Añadimos una atmosfera artifical que da más visibilidad cerca de la estrella
                                                if (PT1.Horizon == 1)
                                                {
                                                    // A Horizon of exactly 1 replaces everything
                                                    // computed above with SkyCol. Under fog it is then
                                                    // blended with SkyCol itself using 1 - IntA.
                                                    PT1.Color = SkyCol;
                                                    if (Fog)
                                                    {
                                                        PT1.Color = Op.SumColF(PT1.Color, SkyCol, 1 - IntA).ToArgb();
                                                    }
                                                }

                                                // Rebuilds the colour from the computed RGB with the
                                                // alpha of Color_Orig, so any alpha produced by the
                                                // blends above is discarded.
                                                Color Aux = Color.FromArgb(PT1.Color_Orig);
                                                Color Aux2 = Color.FromArgb(PT1.Color);
                                                PT1.Color = Color.FromArgb(Aux.A, Aux2.R, Aux2.G, Aux2.B).ToArgb();
                                            }
                                        }
                                    }
                                }
                            }

                            // Unlike the star branch, these triangles are sent only on update
                            // calls or while the rh check is below 30.
                            if (Space.Update | S[i].Modules[j].rh < 30)
                            {
                                if (S[i].Modules[j].PList != null)
                                {
                                    for (int k = 0; k < S[i].Modules[j].PList.GetLength(0) - 1; k++)
                                    {
                                        for (int l = 0; l < S[i].Modules[j].PList[k].GetLength(0) - 1; l++)
                                        {
                                            Point3D P0 = S[i].Modules[j].PList[k + 1][l];
                                            Point3D P1 = S[i].Modules[j].PList[k][l];
                                            Point3D P2 = S[i].Modules[j].PList[k][l + 1];
                                            // Ring modules go through the Trs5 calls and all other
                                            // modules through Trs3.
                                            if (S[i].Modules[j].Anell.Exist)
                                            {
                                                // With Invert set, the first two vertices are
                                                // swapped, reversing the winding. For example, (P0,
                                                // P1, P2) becomes (P1, P0, P2).
                                                if (S[i].Modules[j].Anell.Invert)
                                                {
                                                    if (Space.ActualizeVal == 0)
                                                    { D3DFunctions.GenerateTrs5(P1, P0, P2); }
                                                    else
                                                    { D3DFunctions.UpdateTrs5(P1, P0, P2); }
                                                }
                                                else
                                                {
                                                    if (Space.ActualizeVal == 0)
                                                    { D3DFunctions.GenerateTrs5(P0, P1, P2); }
                                                    else
                                                    { D3DFunctions.UpdateTrs5(P0, P1, P2); }
                                                }
                                            }
                                            else
                                            {
                                                if (Space.ActualizeVal == 0)
                                                { D3DFunctions.GenerateTrs3(P0, P1, P2); }
                                                else
                                                { D3DFunctions.UpdateTrs3(P0, P1, P2); }
                                            }

                                            Point3D P3 = S[i].Modules[j].PList[k][l + 1];
                                            Point3D P4 = S[i].Modules[j].PList[k + 1][l + 1];
                                            Point3D P5 = S[i].Modules[j].PList[k + 1][l];
                                            if (S[i].Modules[j].Anell.Exist)
                                            {
                                                if (S[i].Modules[j].Anell.Invert)
                                                {
                                                    if (Space.ActualizeVal == 0)
                                                    { D3DFunctions.GenerateTrs5(P4, P3, P5); }
                                                    else
                                                    { D3DFunctions.UpdateTrs5(P4, P3, P5); }
                                                }
                                                else
                                                {
                                                    if (Space.ActualizeVal == 0)
                                                    { D3DFunctions.GenerateTrs5(P3, P4, P5); }
                                                    else
                                                    { D3DFunctions.UpdateTrs5(P3, P4, P5); }
                                                }
                                            }
                                            else
                                            {
                                                if (Space.ActualizeVal == 0)
                                                { D3DFunctions.GenerateTrs3(P3, P4, P5); }
                                                else
                                                { D3DFunctions.UpdateTrs3(P3, P4, P5); }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Asteroid transform: the same axis formula as ship modules, but the origin is the
            // asteroid's own X, Y, Z. It runs every call for the A_Count asteroids.
            for (int i = 0; i < Space.A_Count; i++)
            {
                for (int j = 0; j < Space.Aster[i].Modules.PList.GetLength(0); j++)
                {
                    for (int k = 0; k < Space.Aster[i].Modules.PList[j].GetLength(0); k++)
                    {
                        // Rebuilds the vertex from PrX to PrZ on the asteroid frame's axes, offset
                        // from the asteroid's position. The Y and Z lines follow the same pattern.
                        Space.Aster[i].Modules.PList[j][k].X = Space.Aster[i].X + Space.Aster[i].Modules.Trn.DAX * Space.Aster[i].Modules.PList[j][k].PrX + Space.Aster[i].Modules.Trn.DBX * Space.Aster[i].Modules.PList[j][k].PrY + Space.Aster[i].Modules.Trn.DCX * Space.Aster[i].Modules.PList[j][k].PrZ;
                        Space.Aster[i].Modules.PList[j][k].Y = Space.Aster[i].Y + Space.Aster[i].Modules.Trn.DAY * Space.Aster[i].Modules.PList[j][k].PrX + Space.Aster[i].Modules.Trn.DBY * Space.Aster[i].Modules.PList[j][k].PrY + Space.Aster[i].Modules.Trn.DCY * Space.Aster[i].Modules.PList[j][k].PrZ;
                        Space.Aster[i].Modules.PList[j][k].Z = Space.Aster[i].Z + Space.Aster[i].Modules.Trn.DAZ * Space.Aster[i].Modules.PList[j][k].PrX + Space.Aster[i].Modules.Trn.DBZ * Space.Aster[i].Modules.PList[j][k].PrY + Space.Aster[i].Modules.Trn.DCZ * Space.Aster[i].Modules.PList[j][k].PrZ;
                    }
                }
            }

            // Asteroid shading runs only on update calls and is staggered by Step. Each vertex is
            // reset to its original colours before LightApp, so lighting never accumulates across
            // calls.
            for (int i = 0; i < Space.A_Count; i++)
            {
                if (Space.Update)
                {
                    for (int j = 0; j < Space.Aster[i].Modules.PList.GetLength(0); j++)
                    {
                        for (int k = 0; k < Space.Aster[i].Modules.PList[j].GetLength(0); k++)
                        {
                            Point3D PT1 = Space.Aster[i].Modules.PList[j][k];

                            if (PT1.Id == Step | Space.ActualizeVal == 0)
                            {
                                // Restores original colours, lights through the ModuleAster
                                // overload, then fogs when Fog is set.
                                PT1.ShadowColor = PT1.ShadowColorOriginal;
                                PT1.Color = PT1.Color_Orig;
                                LightApp(PT1, Space.Aster[i].Modules, 0);
                                if (Fog) { FogApp(PT1, Range, IntA, FogCol); }
                            }
                        }
                    }
                }

                // Same row mesh as the non-projected modules, emitted through the Trs2 calls.
                // Generate versus Update is chosen by ActualizeVal == 0 rather than by Update2.
                int LimH = (int)(Space.Aster[i].Modules.h / 2 - 0.5);
                for (int k = 0; k < LimH; k++)
                {
                    int sk = k - LimH;
                    int Num = LimH - Math.Abs(sk);

                    if (Num == 0)
                    {
                        int m = 0;
                        int m1 = k + 1;
                        for (int l = 0; l < 4; l++)
                        {
                            m = l;
                            int n1 = m + 1;
                            if (n1 == 4) { n1 = 0; }
                            Point3D P0 = Space.Aster[i].Modules.PList[k][0];
                            Point3D P1 = Space.Aster[i].Modules.PList[m1][m];
                            Point3D P2 = Space.Aster[i].Modules.PList[m1][n1];
                            // As in the module mesh, the Generate and Update branches issue
                            // triangles in identical order.
                            if (Space.ActualizeVal == 0)
                            { D3DFunctions.GenerateTrs2(P0, P1, P2); }
                            else
                            { D3DFunctions.UpdateTrs2(P0, P1, P2); }
                        }
                    }
                    else
                    {
                        for (int l = 0; l < 4; l++)
                        {
                            for (int n = 0; n < Num; n++)
                            {
                                if (n == 0)
                                {
                                    int m = l * (Num) + n;
                                    int m1 = l * (Num + 1) + n;
                                    int m2 = k + 1;
                                    int n1 = m + 1;
                                    int n2 = m1 + 1;
                                    if (n1 == Space.Aster[i].Modules.PList[k].Length) { n1 = 0; }
                                    if (n2 == Space.Aster[i].Modules.PList[m2].Length) { n2 = 0; }

                                    Point3D P0 = Space.Aster[i].Modules.PList[k][m];
                                    Point3D P1 = Space.Aster[i].Modules.PList[m2][m1];
                                    Point3D P2 = Space.Aster[i].Modules.PList[m2][n2];
                                    if (Space.ActualizeVal == 0)
                                    { D3DFunctions.GenerateTrs2(P0, P1, P2); }
                                    else
                                    { D3DFunctions.UpdateTrs2(P0, P1, P2); }
                                }

                                int m3 = l * (Num) + n;
                                int m4 = l * (Num + 1) + n;
                                int m5 = k + 1;
                                int n3 = m3 + 1;
                                int n4 = m4 + 1;
                                int n5 = m4 + 2;
                                if (n3 == Space.Aster[i].Modules.PList[k].Length) { n3 = 0; }
                                if (n4 == Space.Aster[i].Modules.PList[m5].Length) { n4 = 0; }
                                if (n5 >= Space.Aster[i].Modules.PList[m5].Length) { n5 = n5 - Space.Aster[i].Modules.PList[m5].Length; }

                                Point3D aP0 = Space.Aster[i].Modules.PList[k][m3];
                                Point3D aP1 = Space.Aster[i].Modules.PList[m5][n4];
                                Point3D aP2 = Space.Aster[i].Modules.PList[k][n3];
                                if (Space.ActualizeVal == 0)
                                { D3DFunctions.GenerateTrs2(aP0, aP1, aP2); }
                                else
                                { D3DFunctions.UpdateTrs2(aP0, aP1, aP2); }

                                Point3D aP3 = Space.Aster[i].Modules.PList[k][n3];
                                Point3D aP4 = Space.Aster[i].Modules.PList[m5][n4];
                                Point3D aP5 = Space.Aster[i].Modules.PList[m5][n5];
                                if (Space.ActualizeVal == 0)
                                { D3DFunctions.GenerateTrs2(aP3, aP4, aP5); }
                                else
                                { D3DFunctions.UpdateTrs2(aP3, aP4, aP5); }
                            }
                        }
                    }
                }
                // Lower half of the asteroid mesh, with the same index rules as the first half.
                for (int k = LimH + 1; k < Space.Aster[i].Modules.h; k++)
                {
                    int sk = k - LimH;
                    int Num = LimH - Math.Abs(sk);

                    if (Num == 0)
                    {
                        int m = 0;
                        int m1 = k - 1;
                        for (int l = 0; l < 4; l++)
                        {
                            m = l;
                            int n1 = m + 1;
                            if (n1 == 4) { n1 = 0; }
                            Point3D P0 = Space.Aster[i].Modules.PList[k][0];
                            Point3D P1 = Space.Aster[i].Modules.PList[m1][m];
                            Point3D P2 = Space.Aster[i].Modules.PList[m1][n1];
                            // Swapping the last two vertices keeps this half's winding matching
                            // the first half.
                            if (Space.ActualizeVal == 0)
                            { D3DFunctions.GenerateTrs2(P0, P2, P1); }
                            else
                            { D3DFunctions.UpdateTrs2(P0, P2,P1); }
                        }
                    }
                    else
                    {
                        for (int l = 0; l < 4; l++)
                        {
                            for (int n = 0; n < Num; n++)
                            {
                                if (n == 0)
                                {
                                    int m = l * (Num) + n;
                                    int m1 = l * (Num + 1) + n;
                                    int m2 = k - 1;
                                    int n1 = m + 1;
                                    int n2 = m1 + 1;
                                    if (n1 == Space.Aster[i].Modules.PList[k].Length) { n1 = 0; }
                                    if (n2 == Space.Aster[i].Modules.PList[m2].Length) { n2 = 0; }

                                    Point3D P0 = Space.Aster[i].Modules.PList[k][m];
                                    Point3D P1 = Space.Aster[i].Modules.PList[m2][m1];
                                    Point3D P2 = Space.Aster[i].Modules.PList[m2][n2];
                                    if (Space.ActualizeVal == 0)
                                    { D3DFunctions.GenerateTrs2(P0, P2, P1); }
                                    else
                                    { D3DFunctions.UpdateTrs2(P0, P2, P1); }
                                }

                                int m3 = l * (Num) + n;
                                int m4 = l * (Num + 1) + n;
                                int m5 = k - 1;
                                int n3 = m3 + 1;
                                int n4 = m4 + 1;
                                int n5 = m4 + 2;
                                if (n3 == Space.Aster[i].Modules.PList[k].Length) { n3 = 0; }
                                if (n4 == Space.Aster[i].Modules.PList[m5].Length) { n4 = 0; }
                                if (n5 >= Space.Aster[i].Modules.PList[m5].Length) { n5 = n5 - Space.Aster[i].Modules.PList[m5].Length; }

                                Point3D aP0 = Space.Aster[i].Modules.PList[k][m3];
                                Point3D aP1 = Space.Aster[i].Modules.PList[m5][n4];
                                Point3D aP2 = Space.Aster[i].Modules.PList[k][n3];
                                if (Space.ActualizeVal == 0)
                                { D3DFunctions.GenerateTrs2(aP0, aP2, aP1); }
                                else
                                { D3DFunctions.UpdateTrs2(aP0, aP2, aP1); }

                                Point3D aP3 = Space.Aster[i].Modules.PList[k][n3];
                                Point3D aP4 = Space.Aster[i].Modules.PList[m5][n4];
                                Point3D aP5 = Space.Aster[i].Modules.PList[m5][n5];
                                if (Space.ActualizeVal == 0)
                                { D3DFunctions.GenerateTrs2(aP3, aP5, aP4); }
                                else
                                { D3DFunctions.UpdateTrs2(aP3, aP5, aP4); }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns one third of the distance from the vertex p, moving toward the camera t, to the
        /// outer sphere of radius maxR + AtmRange around s. The vertex is assumed to sit at radius
        /// maxR. It returns 0 when camera and vertex coincide.
        /// </summary>
        public double AtmosfericCal(double px, double py, double pz, double sx, double sy, double sz, double tx, double ty, double tz, double maxR, double AtmRange)
        {
            double Aux = 0;
            // Sp = vertex, sps = módulo, sxb-y-z = módulo; px-y-z = punt; R
            // S = centre del mòdul; T = cam; R = maxR; L = Atm.Range; p = punt
            double Sp_px = px - sx;
            double Sp_py = py - sy;
            double Sp_pz = pz - sz;
            // Sp_T starts as the vector from the camera to the vertex and is scaled to unit length
            // below.
            double Sp_Tx = px - tx;
            double Sp_Ty = py - ty;
            double Sp_Tz = pz - tz;
            double Op_Tl = Math.Sqrt(Sp_Tx * Sp_Tx + Sp_Ty * Sp_Ty + Sp_Tz * Sp_Tz);
            // A zero length would divide by zero, so the result simply stays 0.
            if (Op_Tl > 0)
            {
                Sp_Tx = Sp_Tx / Op_Tl;
                Sp_Ty = Sp_Ty / Op_Tl;
                Sp_Tz = Sp_Tz / Op_Tl;
                // Op_Pm is the component of (vertex minus centre) along the camera-to-vertex
                // direction.
                double Op_Pm = Sp_px * Sp_Tx + Sp_py * Sp_Ty + Sp_pz * Sp_Tz;
                // Solves for the path length t along that direction, using maxR² where the
                // vertex's true squared radius would go, and divides by 3. For example, Op_Pm 0,
                // maxR 6000 and AtmRange 1000 give sqrt(49e6 - 36e6) ≈ 3605.6, so about 1201.9.
                Aux = (float)(Math.Sqrt(Math.Pow(maxR + AtmRange, 2) - maxR * maxR + Op_Pm * Op_Pm) + Op_Pm) / 3f;
            }
            return Aux;
        }

        /// <summary>
        /// Colours a point by one light as seen through an atmosphere. The facing term (dist3), the
        /// path through the shell (Dist1) and the shadow factor Val combine into an intensity and a
        /// colour mix. AtmColor calls it on a temporary copy of a vertex for each strong light.
        /// </summary>
        public void AtmLightApp(PointLight Plight, Point3D Pt1, Module Mod, float Hor,float Val)
        {
            // Aplicando la luz a las estrellas:
            // No me importa tanto perder detalles de la forma de la atmostfera de los planetas cercanos a su estrella
            // Así pues se hará una atmosfera on-star independiente de la del planeta cercano
            // perdiendo un poco de percepción de 3d, pero con resultados espectaculares

            // Factores para recrear atmosférico On-Star, en plan pseudo
            double Intensity = 0;
            double Dist1 = 0;

            double sx = 0;
            double sy = 0;
            double sz = 0;
            double dist2 = 0;
            double dist3 = 0;
            // Baseline glow: 1000 / (1 + ViewRange), capped at 0.3. For example, ViewRange 9999
            // gives 0.1.
            float maxAtm = 1000 / (1 + Mod.Atmos.ViewRange);
            if (maxAtm > 0.3) { maxAtm = 0.3f; }
            // Cálculo de Luz
            double Dif_X1 = Pt1.X - Plight.X;
            double Dif_Y1 = Pt1.Y - Plight.Y;
            double Dif_Z1 = Pt1.Z - Plight.Z;
            double Mod1 = Math.Sqrt(Dif_X1 * Dif_X1 + Dif_Y1 * Dif_Y1 + Dif_Z1 * Dif_Z1);
            // A point exactly at the light leaves the colour untouched.
            if (Mod1 > 0)
            {
                sx = Pt1.X - Mod.X;
                sy = Pt1.Y - Mod.Y;
                sz = Pt1.Z - Mod.Z;
                // dist2 is the negated distance from the module centre. Dividing by it flips the
                // outward radius, so the dot product below is positive on the side facing the
                // light.
                dist2 = -Math.Sqrt(sx * sx + sy * sy + sz * sz);

                Dif_X1 = Dif_X1 / Mod1;
                Dif_Y1 = Dif_Y1 / Mod1;
                Dif_Z1 = Dif_Z1 / Mod1;
                double Aux1 = sx * Dif_X1 + sy * Dif_Y1 + sz * Dif_Z1;
                // Same shell path length as AtmosfericCal, but measured along the light direction
                // instead of the view direction.
                Dist1 = (float)(Math.Sqrt(Math.Pow(Mod.maxR + Mod.Atmos.AtmRange, 2) - Math.Pow(Mod.maxR, 2) + Aux1 * Aux1) + Aux1) / 3f;

                // Facing term = 0.1 × (maxAtm + 0.2 × Hor^0.4) plus the cosine between the
                // light-to-point direction and the flipped radius, clamped to 0..1. A point with
                // the light straight overhead scores about 1 before clamping.
                dist3 = (maxAtm + 0.2 * Math.Pow(Hor, 0.4)) * 0.1f + (Dif_X1 * (sx / dist2) + Dif_Y1 * (sy / dist2) + Dif_Z1 * (sz / dist2));

                if (dist3 < 0)
                { dist3 = 0; }
                if (dist3 > 1)
                { dist3 = 1; }

                // Intensity falls off with the plain distance (power 1) and is scaled by the
                // facing term and the shadow factor Val. For example, Intensity 2e9, distance
                // 1e10, facing 0.5 and Val 1 give 0.1, then clamped to 0..1.
                Intensity = Plight.Intensity / Math.Pow(Mod1, 1) * dist3 * Val;

                if (Intensity < 0)
                { Intensity = 0; }
                if (Intensity > 1)
                { Intensity = 1; }

                Color AuxCol1 = Color.FromArgb(255, Plight.R, Plight.G, Plight.B);

                // res is (Dist1 / ViewRange)² clamped to 0..1, then turned into 1 - res × (1 -
                // dist3)². For example, Dist1 1200, ViewRange 2400 and dist3 0.5 give 1 - 0.25 ×
                // 0.25 = 0.9375.
                double res = Math.Pow(Dist1 / Mod.Atmos.ViewRange, 2);
                if (res > 1)
                { res = 1; }
                if (res < 0)
                { res = 0; }

                res = 1 - (res * Math.Pow(1 - dist3, 2));

                Color AuxCol3 = Color.FromArgb(255, 242, 45, 3);
                // The mix weight res first blends the atmosphere colour with a fixed colour, and
                // the result is then blended with the light's colour.
                AuxCol3 = Op.SumColT(Mod.Atmos.AtmColor.ToArgb(), AuxCol3.ToArgb(), (float)(res));

                AuxCol1 = Op.SumColF(AuxCol1.ToArgb(), AuxCol3.ToArgb(), (float)(res));

                // Light colour is applied with 1 - Intensity^0.3, and the shadow colour with
                // Intensity^0.3. For example, Intensity 0.1 gives about 0.50 for each.
                Pt1.SumColL(AuxCol1.ToArgb(), (float)(1 - Math.Pow(Intensity, 0.3)));
                Pt1.SumColF(Pt1.ShadowColor, (float)(Math.Pow(Intensity, 0.3)));
            }
        }

        /// <summary>
        /// Lights one ship module vertex by summing each listed light's contribution. A
        /// contribution is intensity over distance, times a facing term with optional specular,
        /// times any shadow factors. The light colours are then mixed into the vertex. Modules with
        /// no light list, and vertices whose Color is 0, are left unchanged.
        /// </summary>
        public void LightApp(Point3D Pt1, Module Mod, float SFac)
        {
            if (Mod.DtLi.List != null)
            {
                // A vertex whose Color is exactly 0 is skipped entirely, keeping whatever colour
                // it already has.
                if (Pt1.Color != 0)
                {
                    // Light-Pixel-Sensibility
                    float Intens = 0;
                    float[] Maxi2 = new float[0];

                    Pt1.NormalizeVect();

                    // Cálculos de luz
                    double dist4 = Pt1.X - Mod.X;
                    double dist5 = Pt1.Y - Mod.Y;
                    double dist6 = Pt1.Z - Mod.Z;

                    Maxi2 = new float[Mod.DtLi.List.Length];

                    for (int i = 0; i < Mod.DtLi.List.Length; i++)
                    {
                        int lignum = Mod.DtLi.List[i];

                        double dx = Pt1.X - LightP[lignum].X;
                        double dy = Pt1.Y - LightP[lignum].Y;
                        double dz = Pt1.Z - LightP[lignum].Z;
                        double mod = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                        if (mod > 0)
                        {
                            float aux = 1f;

                            if (Mod.Anell.Exist == false)
                            {
                                dx = dx / mod;
                                dy = dy / mod;
                                dz = dz / mod;

                                // Specular only applies when Spec exceeds 1. It uses the half
                                // vector of the light-to-point and camera-to-point unit
                                // directions, and a camera at the vertex is treated as distance 1.
                                if (Pt1.Spec > 1)
                                {
                                    double cx = Pt1.X - Trn_p.CX;
                                    double cy = Pt1.Y - Trn_p.CY;
                                    double cz = Pt1.Z - Trn_p.CZ;
                                    double mod3 = Math.Sqrt(cx * cx + cy * cy + cz * cz);
                                    if (mod3 == 0) { mod3 = 1; }

                                    // dx2 to dz2 form the half vector of the two directions,
                                    // normalised below; a zero sum is treated as length 1.
                                    double dx2 = dx + cx / mod3;
                                    double dy2 = dy + cy / mod3;
                                    double dz2 = dz + cz / mod3;
                                    double mod2 = Math.Sqrt(dx2 * dx2 + dy2 * dy2 + dz2 * dz2);

                                    if (mod2 == 0) { mod2 = 1; }

                                    dx2 = dx2 / mod2;
                                    dy2 = dy2 / mod2;
                                    dz2 = dz2 / mod2;

                                    Pt1.Rflx = (float)(dx2 * Pt1.dX + dy2 * Pt1.dY + dz2 * Pt1.dZ);
                                    if (Pt1.Rflx < 0)
                                    { Pt1.Rflx = 0; }
                                    // The reflection becomes cosine^(Spec × 20) × Spec × 2. For
                                    // example, Spec 2 and cosine 0.9 give 0.9^40 × 4 ≈ 0.059.
                                    Pt1.Rflx = (float)(Math.Pow(Pt1.Rflx, Pt1.Spec * 20) * Pt1.Spec * 2);
                                }

                                // Diffuse term = SFac plus the dot product of the light-to-point
                                // direction and the normal, clamped to 0..1. Ring modules skip
                                // this block and keep aux = 1, so only distance and shadow affect
                                // them.
                                aux = SFac + (float)(dx * Pt1.dX + dy * Pt1.dY + dz * Pt1.dZ);

                                if (aux < 0)
                                { aux = 0; }

                                if (aux > 1)
                                { aux = 1; }

                                // With Spec above 1, the diffuse term is raised to Spec and the
                                // reflection is added, weighted by (1 - 1/Spec) × aux^0.2. For
                                // example, Spec 2 and aux 0.5 give 0.25 + Rflx × 0.5 × 0.87.
                                if (Pt1.Spec > 1)
                                {
                                    aux = (float)Math.Pow(aux, Pt1.Spec);

                                    // Compensador de los que veían medio planeta blanco: si B > C --> C
                                    aux = aux + Pt1.Rflx * (1 - 1 / Pt1.Spec) * (float)Math.Pow(aux, 0.2);
                                }
                            }

                            // Multiplies in every Idt factor whose index-aligned Dt entry equals
                            // this light. Several blocking bodies therefore darken the vertex
                            // together, and a vertex without entries is unaffected.
                            if (Pt1.Dt.List != null)
                            {
                                for (int j = 0; j < Pt1.Dt.List.Length; j++)
                                {
                                    if (Pt1.Dt.List[j] == lignum)
                                    { aux = aux * Pt1.Idt.List[j]; }
                                }
                            }

                            // Per-light contribution = Intensity / distance × aux. For example,
                            // Intensity 1e6 at distance 2e6 with aux 0.8 gives 0.4.
                            Maxi2[i] = (float)(LightP[lignum].Intensity / mod) * aux;

                            if (Maxi2[i] < 0)
                            { Maxi2[i] = 0; }

                            Intens = Intens + Maxi2[i];
                            // A negative or NaN running total resets to 0, discarding what had
                            // been summed so far.
                            if (Intens < 0 | float.IsNaN(Intens)) { Intens = 0; }
                        }
                    }

                    // The total is capped at 1 for the final blends, while the per-light values
                    // stay uncapped for the colour mix.
                    float mx = Intens;
                    if (mx > 1) { mx = 1; }

                    Color UsedC = Color.FromArgb(255, 0, 0, 0);

                    // Más nuevo, para aplicar la luz según el color de la luz al pixel de cada iluminador solamente
                    if (Mod.DtLi.List != null)
                    {
                        for (int i = 0; i < Mod.DtLi.List.Length; i++)
                        {
                            int lignum = Mod.DtLi.List[i];
                            // Only lights with index above 0 mix their colour into UsedC. Starting
                            // from black, each light blends in with factor 1 - its share of the
                            // total. For example, shares 0.3 and 0.1 of 0.4 give factors 0.25 and
                            // 0.75.
                            if (lignum > 0)
                            {
                                Color crr = Color.FromArgb(255, LightP[lignum].R, LightP[lignum].G, LightP[lignum].B);
                                UsedC = new ColorOp().SumColF(UsedC.ToArgb(), crr.ToArgb(), 1 - Maxi2[i] / Intens);
                            }
                        }

                        // Light colour is applied with 1 - sqrt(mx). For example, mx 0.25 gives
                        // 0.5.
                        Pt1.SumColL(UsedC.ToArgb(), (float)(1 - Math.Pow(mx, 0.5)));
                    }

                    // Shadow colour is applied with mx^0.3. For example, mx 0.25 gives about 0.66,
                    // so dim vertices lean toward the shadow colour less than their light share
                    // alone would suggest.
                    Pt1.SumColF(Pt1.ShadowColor, (float)(Math.Pow(mx, 0.3)));
                }
            }
        }

        /// <summary>
        /// Asteroid variant of LightApp. It runs in double precision and includes light 0 in the
        /// colour mix. It has no specular, ring or shadow handling, clamps the facing term only at
        /// 0, and blends the shadow colour with mx^0.5 instead of mx^0.3.
        /// </summary>
        public void LightApp(Point3D Pt1, ModuleAster Mod, float SFac)
        {
            if (Mod.DtLi.List != null)
            {
                // Light-Pixel-Sensibility
                double Intens = 0;
                double[] Maxi2 = new double[0];

                Pt1.NormalizeVect();

                Maxi2 = new double[Mod.DtLi.List.Length];

                for (int i = 0; i < Mod.DtLi.List.Length; i++)
                {
                    int lignum = Mod.DtLi.List[i];

                    double dx = Pt1.X - LightP[lignum].X;
                    double dy = Pt1.Y - LightP[lignum].Y;
                    double dz = Pt1.Z - LightP[lignum].Z;
                    double mod = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                    if (mod > 0)
                    {
                        dx = dx / mod;
                        dy = dy / mod;
                        dz = dz / mod;

                        // The facing term is floored at 0 but not capped at 1, so SFac can push
                        // one light's share above its distance falloff.
                        double aux = SFac + (dx * Pt1.dX + dy * Pt1.dY + dz * Pt1.dZ);

                        if (aux < 0)
                        { aux = 0; }

                        // The contribution is intensity over distance times the facing term. For
                        // example, Intensity 1e6 at distance 4e6 with aux 0.5 gives 0.125.
                        Maxi2[i] = LightP[lignum].Intensity / mod * aux;

                        if (Maxi2[i] < 0)
                        { Maxi2[i] = 0; }

                        Intens = Intens + Maxi2[i];
                        if (Intens < 0 | double.IsNaN(Intens)) { Intens = 0; }
                    }
                }

                double mx = Intens;
                if (mx > 1) { mx = 1; }

                // Más nuevo, para aplicar la luz según el color de la luz al pixel de cada iluminador solamente
                if (LightP != null)
                {
                    Color UsedC = Color.FromArgb(255, 0, 0, 0);

                    if (Mod.DtLi.List != null)
                    {
                        for (int i = 0; i < Mod.DtLi.List.Length; i++)
                        {
                            int lignum = Mod.DtLi.List[i];
                            // Every listed light blends its colour in with factor 1 - its share of
                            // the total, in list order.
                            Color crr = Color.FromArgb(255, LightP[lignum].R, LightP[lignum].G, LightP[lignum].B);
                            UsedC = new ColorOp().SumColF(UsedC.ToArgb(), crr.ToArgb(), (float)(1 - Maxi2[i] / Intens));
                        }

                        Pt1.SumColL(UsedC.ToArgb(), (float)(1 - Math.Pow(mx, 0.5)));
                    }
                }
                // Shadow colour is applied with sqrt(mx). For example, mx 0.36 gives 0.6.
                Pt1.SumColF(Pt1.ShadowColor, (float)(Math.Pow(mx, 0.5)));
            }
        }

        /// <summary>
        /// Distance fog: the fog share grows with the square root of the camera distance over Range
        /// and is scaled by IntA.
        /// </summary>
        public void FogApp(Point3D Pt1, float Range, float IntA, int FogCol)
        {
            // Atmos
            float AtmRange = Range;
            float dist4 = (float)Math.Sqrt(Math.Pow(Pt1.X - Trn_p.CX, 2) + Math.Pow(Pt1.Y - Trn_p.CY, 2) + Math.Pow(Pt1.Z - Trn_p.CZ, 2));
            // sqrt(distance / Range), clamped to 0..1. For example, distance 25000 and Range
            // 100000 give 0.5.
            float FogAlpha = (float)Math.Pow(dist4 / AtmRange, 0.5);
            if (FogAlpha < 0) { FogAlpha = 0; }
            if (FogAlpha > 1) { FogAlpha = 1; }
            // FogCol is applied with 1 - FogAlpha × IntA. For example, FogAlpha 0.5 and IntA 0.8
            // give 0.6.
            Pt1.SumColF(FogCol, (1 - FogAlpha * IntA));
        }

        /// <summary>
        /// Sums the atmosphere glow from every listed light whose Intensity exceeds 1e9. Each light
        /// is evaluated on a temporary point that starts with the module's atmosphere colour and
        /// copies the vertex's position, normal, shadow colour and Horizon. The result is always
        /// opaque, and black when no light passes the threshold.
        /// </summary>
        public Color AtmColor(Point3D Pt1, Module Mod)
        {
            int R = 0;
            int G = 0;
            int B = 0;
            if (Mod.DtLi.List != null)
            {
                // Varios tratamientos según un atmosférico
                double dx = Pt1.X - Mod.X;
                double dy = Pt1.Y - Mod.Y;
                double dz = Pt1.Z - Mod.Z;
                double md = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                dx = dx / md;
                dy = dy / md;
                dz = dz / md;

                for (int j = 0; j < Mod.DtLi.List.Length; j++)
                {
                    int lignum = Mod.DtLi.List[j];
                    // Lights at or below 1e9 intensity add nothing to the atmosphere colour.
                    if (LightP[lignum].Intensity > 1000000000)
                    {
                        // A fresh point per light means AtmLightApp's colour changes never reach
                        // the real vertex or the next light's sum.
                        Point3D Pt2 = new Point3D(0);
                        Pt2.Color = Color.FromArgb(Mod.Atmos.AtmColor.R, Mod.Atmos.AtmColor.G, Mod.Atmos.AtmColor.B).ToArgb();
                        Pt2.ShadowColor = Pt1.ShadowColor;
                        Pt2.Horizon = Pt1.Horizon;
                        Pt2.X = Pt1.X;
                        Pt2.Y = Pt1.Y;
                        Pt2.Z = Pt1.Z;
                        Pt2.dX = Pt1.dX;
                        Pt2.dY = Pt1.dY;
                        Pt2.dZ = Pt1.dZ;

                        // The shadow factor is the product of every Idt entry paired with this
                        // light in the vertex's Dt list, and 1 when there are none.
                        float ShaCstL = 1;

                        if (Pt1.Dt.List != null)
                        {
                            for (int k = 0; k < Pt1.Dt.List.Length; k++)
                            {
                                if (Pt1.Dt.List[k] == lignum)
                                { ShaCstL = ShaCstL * Pt1.Idt.List[k]; }
                            }
                        }

                        // Hor is the vertex's Horizon and Val its shadow factor for this light.
                        AtmLightApp(LightP[lignum], Pt2, Mod, Pt1.Horizon, ShaCstL);
                        R = R + Color.FromArgb(Pt2.Color).R;
                        G = G + Color.FromArgb(Pt2.Color).G;
                        B = B + Color.FromArgb(Pt2.Color).B;
                    }
                }
            }
            // Channels are summed across lights and then capped. For example, red values 200 and
            // 150 give 350, capped at 255.
            if (R > 255) { R = 255; }
            if (G > 255) { G = 255; }
            if (B > 255) { B = 255; }
            return Color.FromArgb(R, G, B);
        }

        #region D3DFunction
        /// <summary>
        /// Must run before Representar: the device is initialised first, then the font.
        /// </summary>
        public void Initialize(Form1 Frm1)
        {
            D3DFunctions.InitializeDevice(Frm1);
            D3DFunctions.InitializeFont();
        }

        /// <summary>
        /// Places the camera from Trn_p, then paints using Space.Update with the given ship,
        /// distance and fog flag. CarregarUnits should have run first so the triangle data reflects
        /// the current frame.
        /// </summary>
        public void Representar(Form1 Frm1, StarShip ST, double dist, bool fog)
        {
            D3DFunctions.CameraPositioning(Frm1, Trn_p);
            D3DFunctions.OnPaint(ST, Frm1, Space.Update, dist, fog);
        }
        #endregion
    }
}
