/*
 * Renders a 3D scene through Managed DirectX: it creates a device and font for a Form1 window,
 * collects colored triangles into five growable vertex buffers (plus one line buffer), and on each
 * OnPaint call culls, sorts and draws them with alpha blending under a text overlay of ship data.
 * The Generate methods append triangles and raise each buffer's count, while the Update methods
 * use separate cursors to rewrite stored triangles in the order they were appended, so those
 * cursors must be zeroed with ResetA before a new pass of updates. InitializeDevice has to run
 * before InitializeFont and CameraPositioning, because both use the device. CameraPositioning also
 * stores TrnA, the camera position and axes that the Update, culling and sorting steps read.
 * OnPaint merges the five buffers, keeps triangles lying ahead of the camera, orders them far to
 * near through OrderPoints and its two helpers, and presents the frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Device = Microsoft.DirectX.Direct3D.Device;
using System.Drawing;
using System.Windows.Forms;

namespace SpaceExplorer
{
    /// <summary>
    /// Owns the Direct3D device and all vertex data; its fields are shared state between the
    /// Generate, Update, Reset and paint methods, so they must be called from one thread in a
    /// consistent order.
    /// </summary>
    class Dr3D
    {

        /// <summary>
        /// Empties the first triangle buffer, so the next GenerateTrs1 call starts over with a
        /// fresh three-slot array.
        /// </summary>
        public void Reset1()
        {

            NTrns = 0;
            TrnVertices = null;
        }

        /// <summary>
        /// Empties the buffers filled by GenerateTrs2, GenerateTrs3 and GenerateTrs5, leaving the
        /// first and last triangle buffers untouched.
        /// </summary>
        public void ResetB()
        {
            NTrns1 = 0;
            NTrns2 = 0;
            NTrns4 = 0;
            TrnVertices2 = null;
            TrnVertices4 = null;
            TrnVertices1 = null;
        }

        /// <summary>
        /// Rewinds every Update cursor to the first triangle and empties both the buffer filled by
        /// GenerateTrs6 and the line buffer; UpdateTrs6 expects GenerateTrs6 to have refilled that
        /// buffer before it runs again.
        /// </summary>
        public void ResetA()
        {
            Ntris = 0;
            Ntris22 = 0;
            Ntris11 = 0;
            Ntris44 = 0;
            Ntris55 = 0;
            NTrns5 = 0;
            TrnVertices5 = null;
            NLins = 0;
            LnsVertices = null;
        }



        /// <summary>
        /// Camera position (CX, CY, CZ), forward axis (DAX, DAY, DAZ) and the axis whose negation
        /// is the up vector; replaced by CameraPositioning and read by culling, sorting and the
        /// Update methods.
        /// </summary>
        public Axis TrnA = new Axis();



        // DirectX-Objekte
        //In diesem Beispiel sind text und device als private 
        //Datenmember dieser Klasse angegeben

        Device device = null;
        /// <summary>
        /// Draws the overlay text; null until InitializeFont runs.
        /// </summary>
        Microsoft.DirectX.Direct3D.Font text;

        /// <summary>
        /// Triangle order from the last OrderPoints call: entry k is the index of the triangle
        /// drawn k-th, counted in the merged, culled array.
        /// </summary>
        public long[] List;
        // Screen-Statistik
        int Frames = 0;
        /// <summary>
        /// Tick count at the start of the current frame-rate window.
        /// </summary>
        int LastTickCount = 1;
        /// <summary>
        /// Frames per second measured over the last window of just over one second.
        /// </summary>
        public float LastFrameRate = 0;

        /// <summary>
        /// Write cursors for the Update methods, counted in vertices (three per triangle); Ntris
        /// serves TrnVertices, Ntris11 TrnVertices1, Ntris22 TrnVertices2, Ntris44 TrnVertices4 and
        /// Ntris55 TrnVertices5.
        /// </summary>
        public int Ntris = 0;
        public int Ntris11 = 0;
        public int Ntris22 = 0;
        public int Ntris33 = 0;
        public int Ntris44 = 0;
        public int Ntris55 = 0;

        /// <summary>
        /// Vertices in use in each buffer; the arrays themselves may be longer because they grow in
        /// steps of 3000.
        /// </summary>
        int NLins = 0;
        int NTrns = 0;
        int NTrns1 = 0;
        int NTrns2 = 0;
        int NTrns4 = 0;
        int NTrns5 = 0;

        /// <summary>
        /// Vertex count of the merged array built by OnPaint, first as an upper bound and then as
        /// the number kept after culling.
        /// </summary>
        int NTrns6 = 0;

        CustomVertex.PositionColored[] TrnVertices;
        CustomVertex.PositionColored[] TrnVertices1;
        CustomVertex.PositionColored[] TrnVertices2;
        CustomVertex.PositionColored[] TrnVertices4;
        CustomVertex.PositionColored[] TrnVertices5;
        /// <summary>
        /// Merged, culled and far-to-near sorted vertices drawn by OnPaint; rebuilt on every call.
        /// </summary>
        CustomVertex.PositionColored[] TrnVertices6;
        CustomVertex.PositionColored[] LnsVertices;

        /// <summary>
        /// Color the back buffer is cleared to at the start of every frame.
        /// </summary>
        public Color BackCol;

        //Mit InitializeDevice wird das Device erzeugt und für den Backbuffer 
        //ein Format angegeben

        public void InitializeDevice(object Sender)
        {
            // Throws InvalidCastException if Sender is not a Form1; the form supplies both the
            // window the device renders into and the back buffer size.
            Form1 Frm = (Form1)Sender;


            //Direct3D-Device erzeugen
            PresentParameters pp = new PresentParameters();
            pp.Windowed = true;  //Der Schalter pp setzt die Eigenschaft Windowed, mit 
            //Hilfe dieser Eigenschaft wird dann das Programm als Fenster anstatt als
            //Bildschirmprogrammausgabe dargestellt
            pp.SwapEffect = SwapEffect.Discard;
            // 32-bit back buffer whose top byte is unused, sized to the whole form including its
            // border.
            pp.BackBufferFormat = Format.X8R8G8B8;
            pp.BackBufferHeight = Frm.Height;
            pp.BackBufferWidth = Frm.Width;
            // Only the depth format is chosen here; Clear in OnPaint clears just the color target,
            // so the drawing order set by OrderPoints decides what ends up on top.
            pp.AutoDepthStencilFormat =
                DepthFormat.D16;
            // Two-sample antialiasing; device creation fails if the adapter cannot do it with this
            // format.
            pp.MultiSample = MultiSampleType.TwoSamples;
            pp.MultiSampleQuality = 0;
            // FpuPreserve stops Direct3D from switching the FPU to single precision, which would
            // otherwise degrade the double math used for positions and distances throughout the
            // program.
            device = new Device(
                0,
                DeviceType.Hardware,
                Frm,
                CreateFlags.HardwareVertexProcessing | CreateFlags.FpuPreserve,
                pp);
            //Der Direct3D-Constructor hat mehrere Aufgaben, die Objektvariable device wird 
            //dann für die folgende Zuweisung einDevice-Objekt erzeugt
        }

        //In InitializeFont wird die gewünschte Schriftart erstellt und das Da3v-Objekt text 
        //auf die so erstellte Schriftart gesetzt.

        public void InitializeFont()
        {
            // Needs the device, so InitializeDevice must have run first.
            System.Drawing.Font f = new System.Drawing.Font("Tahoma", 8.0f, FontStyle.Regular);
            text = new Microsoft.DirectX.Direct3D.Font(device, f);
        }

        /// <summary>
        /// Sets projection, view and render states from the camera axes and keeps Trn in TrnA for
        /// later culling and sorting.
        /// </summary>
        public void CameraPositioning(object Sender, Axis Trn)
        {
            Form1 Frm = (Form1)Sender;
            // Stores the reference, not a copy, so later changes to Trn by the caller are seen
            // here too.
            TrnA = Trn;
            // 60-degree vertical field of view, aspect from the form size (800 by 600 gives
            // 1.333), near plane at 1 and a far plane of 1e15 so very distant objects stay inside
            // the frustum.
            device.Transform.Projection = Matrix.PerspectiveFovLH(
                (float)Math.PI / 3,
                Frm.Width / (float)Frm.Height, 1.0f, 1000000000000000f);
            // Eye at C, target 10000 units along DA from the eye, and up taken as the negated DB
            // axis.
            device.Transform.View =
                Matrix.LookAtLH(
                new Vector3(
                (float)Trn.CX,
                (float)Trn.CY,
                (float)Trn.CZ),
                new Vector3(
                (float)(Trn.CX + Trn.DAX * 10000),
                (float)(Trn.CY + Trn.DAY * 10000),
                (float)(Trn.CZ + Trn.DAZ * 10000)),
                new Vector3(-Trn.DBX, -Trn.DBY, -Trn.DBZ));
            // With lighting off, each vertex's own color is shown unchanged.
            device.RenderState.Lighting = false;
            // Triangles whose vertices appear clockwise on screen are dropped, so the winding of
            // the points passed to the Generate methods decides which side is visible.
            device.RenderState.CullMode = Cull.Clockwise;
            device.RenderState.SeparateAlphaBlendEnabled= true;
        }

        /// <summary>
        /// Appends one line segment of two colored vertices; the normal arguments are not stored.
        /// </summary>
        public void GenerateLns(int Color1, int Color2, float X1, float Y1, float Z1,
            float X2, float Y2, float Z2, float NX1, float NY1, float NZ1, float NX2,
            float NY2, float NZ2)
        {
            // The first call makes room for three vertices; once the next pair would not fit, the
            // array grows by 3000 and the old contents are copied, e.g. at NLins 2 and length 3 it
            // becomes 3003.
            if (LnsVertices == null) { LnsVertices = new CustomVertex.PositionColored[3]; }
            else if (NLins + 2 > LnsVertices.Length)
            {
                CustomVertex.PositionColored[] tr = LnsVertices;
                LnsVertices = new CustomVertex.PositionColored[LnsVertices.Length + 3000];
                for (int i = 0; i < tr.Length; i++) { LnsVertices[i] = tr[i]; }

            }

            // Raised before writing so the new pair lands in slots NLins-2 and NLins-1.
            NLins = NLins + 2;

            LnsVertices[NLins - 2] = new CustomVertex.PositionColored();
            LnsVertices[NLins - 1] = new CustomVertex.PositionColored();

            LnsVertices[NLins - 2].Position = new Vector3(X1, Y1, Z1);
            LnsVertices[NLins - 2].Color = Color1;

            LnsVertices[NLins - 1].Position = new Vector3(X2, Y2, Z2);
            LnsVertices[NLins - 1].Color = Color2;
        }

        /// <summary>
        /// Appends a triangle to the first buffer with the exact positions and colors of the three
        /// points, converted from double to float.
        /// </summary>
        public void GenerateTrs1(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {
            // Starts with room for exactly one triangle; when NTrns reaches the length, the next
            // call grows the array by 3000 vertices, e.g. from 3 to 3003, then 6003, always a
            // multiple of three.
            if (TrnVertices == null) { TrnVertices = new CustomVertex.PositionColored[3]; }
            else if (NTrns >= TrnVertices.Length)
            {
                CustomVertex.PositionColored[] tr = TrnVertices;
                TrnVertices = new CustomVertex.PositionColored[TrnVertices.Length + 3000];
                for (int i = 0; i < tr.Length; i++) { TrnVertices[i] = tr[i]; }
            }

            // The count goes up by three before the slots are filled, so slots NTrns-3 to NTrns-1
            // receive the new triangle.
            NTrns = NTrns + 3;

            TrnVertices[NTrns - 3] = new CustomVertex.PositionColored();
            TrnVertices[NTrns - 2] = new CustomVertex.PositionColored();
            TrnVertices[NTrns - 1] = new CustomVertex.PositionColored();



            TrnVertices[NTrns - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
            TrnVertices[NTrns - 3].Color = Pt1.Color;

            TrnVertices[NTrns - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
            TrnVertices[NTrns - 2].Color = Pt2.Color;

            TrnVertices[NTrns - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
            TrnVertices[NTrns - 1].Color = Pt3.Color;
        }

        /// <summary>
        /// Same append logic as GenerateTrs1, targeting TrnVertices1 and NTrns1.
        /// </summary>
        public void GenerateTrs2(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {

            if (TrnVertices1 == null) { TrnVertices1 = new CustomVertex.PositionColored[3]; }
            else if (NTrns1 >= TrnVertices1.Length)
            {
                CustomVertex.PositionColored[] tr = TrnVertices1;
                TrnVertices1 = new CustomVertex.PositionColored[TrnVertices1.Length + 3000];
                for (int i = 0; i < tr.Length; i++) { TrnVertices1[i] = tr[i]; }
            }


            NTrns1 = NTrns1 + 3;

            TrnVertices1[NTrns1 - 3] = new CustomVertex.PositionColored();
            TrnVertices1[NTrns1 - 2] = new CustomVertex.PositionColored();
            TrnVertices1[NTrns1 - 1] = new CustomVertex.PositionColored();



            TrnVertices1[NTrns1 - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
            TrnVertices1[NTrns1 - 3].Color = Pt1.Color;

            TrnVertices1[NTrns1 - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
            TrnVertices1[NTrns1 - 2].Color = Pt2.Color;

            TrnVertices1[NTrns1 - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
            TrnVertices1[NTrns1 - 1].Color = Pt3.Color;

        }

        /// <summary>
        /// Appends to TrnVertices2, keeping a slot even for hidden triangles so later UpdateTrs3
        /// calls still line up with their triangles.
        /// </summary>
        public void GenerateTrs3(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {

            if (TrnVertices2 == null)
            {
                TrnVertices2 = new CustomVertex.PositionColored[3];
            }
            else if (NTrns2 >= TrnVertices2.Length)
            {
                CustomVertex.PositionColored[] tr = TrnVertices2;
                TrnVertices2 = new CustomVertex.PositionColored[TrnVertices2.Length + 3000];
                for (int i = 0; i < tr.Length; i++) { TrnVertices2[i] = tr[i]; }
            }


            NTrns2 = NTrns2 + 3;

            TrnVertices2[NTrns2 - 3] = new CustomVertex.PositionColored();
            TrnVertices2[NTrns2 - 2] = new CustomVertex.PositionColored();
            TrnVertices2[NTrns2 - 1] = new CustomVertex.PositionColored();

            // A triangle is kept when at least one of its points is marked visible; the
            // non-short-circuit | still evaluates all three flags.
            if ((Pt1.Visible | Pt2.Visible | Pt3.Visible))
            {
                TrnVertices2[NTrns2 - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
                TrnVertices2[NTrns2 - 3].Color = Pt1.Color;

                TrnVertices2[NTrns2 - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
                TrnVertices2[NTrns2 - 2].Color = Pt2.Color;

                TrnVertices2[NTrns2 - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
                TrnVertices2[NTrns2 - 1].Color = Pt3.Color;
            }
            else
            {
                // A fully hidden triangle collapses to the origin with color 0, whose zero alpha
                // makes it invisible under the blending set in OnPaint.
                TrnVertices2[NTrns2 - 3].Position = new Vector3(0, 0, 0);
                TrnVertices2[NTrns2 - 3].Color = 0;

                TrnVertices2[NTrns2 - 2].Position = new Vector3(0, 0, 0);
                TrnVertices2[NTrns2 - 2].Color = 0;

                TrnVertices2[NTrns2 - 1].Position = new Vector3(0, 0, 0);
                TrnVertices2[NTrns2 - 1].Color = 0;
            }

        }

        /// <summary>
        /// Same as GenerateTrs3 but for TrnVertices4; the slot is always reserved, hidden or not.
        /// </summary>
        public void GenerateTrs5(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {
            if (TrnVertices4 == null) { TrnVertices4 = new CustomVertex.PositionColored[3]; }
            else if (NTrns4 >= TrnVertices4.Length)
            {
                CustomVertex.PositionColored[] tr = TrnVertices4;
                TrnVertices4 = new CustomVertex.PositionColored[TrnVertices4.Length + 3000];
                for (int i = 0; i < tr.Length; i++) { TrnVertices4[i] = tr[i]; }
            }


            NTrns4 = NTrns4 + 3;

            TrnVertices4[NTrns4 - 3] = new CustomVertex.PositionColored();
            TrnVertices4[NTrns4 - 2] = new CustomVertex.PositionColored();
            TrnVertices4[NTrns4 - 1] = new CustomVertex.PositionColored();

            if ((Pt1.Visible | Pt2.Visible | Pt3.Visible))
            {
                TrnVertices4[NTrns4 - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
                TrnVertices4[NTrns4 - 3].Color = Pt1.Color;

                TrnVertices4[NTrns4 - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
                TrnVertices4[NTrns4 - 2].Color = Pt2.Color;

                TrnVertices4[NTrns4 - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
                TrnVertices4[NTrns4 - 1].Color = Pt3.Color;
            }
            else
            {
                TrnVertices4[NTrns4 - 3].Position = new Vector3(0, 0, 0);
                TrnVertices4[NTrns4 - 3].Color = 0;

                TrnVertices4[NTrns4 - 2].Position = new Vector3(0, 0, 0);
                TrnVertices4[NTrns4 - 2].Color = 0;

                TrnVertices4[NTrns4 - 1].Position = new Vector3(0, 0, 0);
                TrnVertices4[NTrns4 - 1].Color = 0;
            }

        }

        /// <summary>
        /// Appends to TrnVertices5 with no visibility check, like GenerateTrs1.
        /// </summary>
        public void GenerateTrs6(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {
            if (TrnVertices5 == null) { TrnVertices5 = new CustomVertex.PositionColored[3]; }
            else if (NTrns5 >= TrnVertices5.Length)
            {
                CustomVertex.PositionColored[] tr = TrnVertices5;
                TrnVertices5 = new CustomVertex.PositionColored[TrnVertices5.Length + 3000];
                for (int i = 0; i < tr.Length; i++) { TrnVertices5[i] = tr[i]; }
            }


            NTrns5 = NTrns5 + 3;

            TrnVertices5[NTrns5 - 3] = new CustomVertex.PositionColored();
            TrnVertices5[NTrns5 - 2] = new CustomVertex.PositionColored();
            TrnVertices5[NTrns5 - 1] = new CustomVertex.PositionColored();



            TrnVertices5[NTrns5 - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
            TrnVertices5[NTrns5 - 3].Color = Pt1.Color;

            TrnVertices5[NTrns5 - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
            TrnVertices5[NTrns5 - 2].Color = Pt2.Color;

            TrnVertices5[NTrns5 - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
            TrnVertices5[NTrns5 - 1].Color = Pt3.Color;
        }


        /// <summary>
        /// Rewrites the next stored triangle of the first buffer in place, in the order
        /// GenerateTrs1 appended them; the n-th call after ResetA overwrites the n-th triangle.
        /// </summary>
        public void UpdateTrs1(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {


            // The cursor advances even when the buffer is null, so the count of calls stays in
            // step with the triangle order.
            Ntris += 3;
            // The cursor must not exceed NTrns, since only slots below it hold appended triangles
            // and no bounds check is made.
            if (TrnVertices != null)
            {


                // At least one visible point keeps the whole triangle with the new positions and
                // colors.
                if ((Pt1.Visible | Pt2.Visible | Pt3.Visible))
                {
                    TrnVertices[Ntris - 3].Color = Pt1.Color;
                    TrnVertices[Ntris - 2].Color = Pt2.Color;
                    TrnVertices[Ntris - 1].Color = Pt3.Color;
                    TrnVertices[Ntris - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
                    TrnVertices[Ntris - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
                    TrnVertices[Ntris - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
                }
                else
                {


                    // Color 0 gives alpha 0, so the triangle is fully transparent.
                    TrnVertices[Ntris - 3].Color = 0;
                    TrnVertices[Ntris - 2].Color = 0;
                    TrnVertices[Ntris - 1].Color = 0;

                    // All three vertices are placed on the camera position, so every distance
                    // OnPaint measures is zero and its 0.01 test drops the triangle before
                    // drawing.
                    TrnVertices[Ntris - 3].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                    TrnVertices[Ntris - 2].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                    TrnVertices[Ntris - 1].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);



                }


            }
        }

        /// <summary>
        /// Same in-place rewrite as UpdateTrs1, applied to TrnVertices1 with cursor Ntris11.
        /// </summary>
        public void UpdateTrs2(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {
            Ntris11 += 3;
            if (TrnVertices1 != null)
            {


                if ((Pt1.Visible | Pt2.Visible | Pt3.Visible))
                {
                    TrnVertices1[Ntris11 - 3].Color = Pt1.Color;
                    TrnVertices1[Ntris11 - 2].Color = Pt2.Color;
                    TrnVertices1[Ntris11 - 1].Color = Pt3.Color;
                    TrnVertices1[Ntris11 - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
                    TrnVertices1[Ntris11 - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
                    TrnVertices1[Ntris11 - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
                }
                else
                {


                    TrnVertices1[Ntris11 - 3].Color = 0;
                    TrnVertices1[Ntris11 - 2].Color = 0;
                    TrnVertices1[Ntris11 - 1].Color = 0;

                    TrnVertices1[Ntris11 - 3].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                    TrnVertices1[Ntris11 - 2].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                    TrnVertices1[Ntris11 - 1].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);



                }


            }
        }

        /// <summary>
        /// Same in-place rewrite as UpdateTrs1, applied to TrnVertices2 with cursor Ntris22.
        /// </summary>
        public void UpdateTrs3(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {
            Ntris22 += 3;
            if (TrnVertices2 != null)
            {


                if ((Pt1.Visible | Pt2.Visible | Pt3.Visible))
                {
                    TrnVertices2[Ntris22 - 3].Color = Pt1.Color;
                    TrnVertices2[Ntris22 - 2].Color = Pt2.Color;
                    TrnVertices2[Ntris22 - 1].Color = Pt3.Color;
                    TrnVertices2[Ntris22 - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
                    TrnVertices2[Ntris22 - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
                    TrnVertices2[Ntris22 - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
                }
                else
                {


                    TrnVertices2[Ntris22 - 3].Color = 0;
                    TrnVertices2[Ntris22 - 2].Color = 0;
                    TrnVertices2[Ntris22 - 1].Color = 0;

                    TrnVertices2[Ntris22 - 3].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                    TrnVertices2[Ntris22 - 2].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                    TrnVertices2[Ntris22 - 1].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);



                }


            }
        }

        /// <summary>
        /// Same rewrite for TrnVertices4 with cursor Ntris44, but without a null check, so
        /// GenerateTrs5 must already have stored a triangle at this slot.
        /// </summary>
        public void UpdateTrs5(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {
            Ntris44 += 3;

            if ((Pt1.Visible | Pt2.Visible | Pt3.Visible))
            {
                TrnVertices4[Ntris44 - 3].Color = Pt1.Color;
                TrnVertices4[Ntris44 - 2].Color = Pt2.Color;
                TrnVertices4[Ntris44 - 1].Color = Pt3.Color;
                TrnVertices4[Ntris44 - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
                TrnVertices4[Ntris44 - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
                TrnVertices4[Ntris44 - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
            }
            else
            {


                TrnVertices4[Ntris44 - 3].Color = 0;
                TrnVertices4[Ntris44 - 2].Color = 0;
                TrnVertices4[Ntris44 - 1].Color = 0;

                TrnVertices4[Ntris44 - 3].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                TrnVertices4[Ntris44 - 2].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                TrnVertices4[Ntris44 - 1].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
            }
        }

        /// <summary>
        /// Same rewrite for TrnVertices5 with cursor Ntris55; like UpdateTrs5 it needs the buffer
        /// filled by GenerateTrs6 up to this slot.
        /// </summary>
        public void UpdateTrs6(Point3D Pt1, Point3D Pt2, Point3D Pt3)
        {
            Ntris55 += 3;


            if ((Pt1.Visible | Pt2.Visible | Pt3.Visible))
            {
                TrnVertices5[Ntris55 - 3].Color = Pt1.Color;
                TrnVertices5[Ntris55 - 2].Color = Pt2.Color;
                TrnVertices5[Ntris55 - 1].Color = Pt3.Color;
                TrnVertices5[Ntris55 - 3].Position = new Vector3((float)Pt1.X, (float)Pt1.Y, (float)Pt1.Z);
                TrnVertices5[Ntris55 - 2].Position = new Vector3((float)Pt2.X, (float)Pt2.Y, (float)Pt2.Z);
                TrnVertices5[Ntris55 - 1].Position = new Vector3((float)Pt3.X, (float)Pt3.Y, (float)Pt3.Z);
            }
            else
            {


                TrnVertices5[Ntris55 - 3].Color = 0;
                TrnVertices5[Ntris55 - 2].Color = 0;
                TrnVertices5[Ntris55 - 1].Color = 0;

                TrnVertices5[Ntris55 - 3].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                TrnVertices5[Ntris55 - 2].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
                TrnVertices5[Ntris55 - 1].Position = new Vector3((float)TrnA.CX, (float)TrnA.CY, (float)TrnA.CZ);
            }



        }
        //Mit OnPaint werden Objekte auf dem Bildschirm dargestellt, bzw. die Darstellung 
        //aktualisiert. Die Zeichenbefehle werden hier zwischen device.BeginScene() und 
        //device.EndScene() angegeben. Damit aber auch tatsächlich etwas auf den Bildschirm 
        //dargestellt wird, muss die Clear-Methode aufgerufen werden, ihr wird außer einem 
        //Farbwert noch andere Parameter übergeben, der erste Parameter ClearFlags.Target 
        //löscht das bestehende Back-Buffer. Bei einer Echtzeitanwendung ist das erforderlich, 
        //da sonst die vorhergehende Szene über der neue gezeichneten Szene dargestellt wird.



        public void OnPaint(StarShip STShip, Form1 Frm, bool Update, double dist, bool fog)
        {

            // Sum of the vertex counts of all five buffers, the most that can survive culling.
            NTrns6 = (NTrns) + (NTrns1) + (NTrns2) + (NTrns4) + (NTrns5);
            TrnVertices6 = new CustomVertex.PositionColored[NTrns6];
            int j = 0;


            double t1, t2, t3, d1, d2, d3, d01, d02, d03;
            CustomVertex.PositionColored[] TriVertices1 = new CustomVertex.PositionColored[0];
            // Threshold on the cosine between the forward axis and the direction to a triangle;
            // 0.62 keeps triangles within about 52 degrees of the view direction.
            float maxa = 0.62f;
            // Visits the five triangle buffers in a fixed order; within one depth they keep this
            // order, since the sort below is not a full sort.
            for (int k = 0; k < 5; k++)
            {
                int limit1 = 0;
                if (k == 0)
                {
                    limit1 = NTrns;
                    TriVertices1 = TrnVertices;
                }
                if (k == 1)
                {
                    limit1 = NTrns1;
                    TriVertices1 = TrnVertices1;
                }
                if (k == 2)
                {
                    limit1 = NTrns2;
                    TriVertices1 = TrnVertices2;
                }
                if (k == 3)
                {
                    limit1 = NTrns4;
                    TriVertices1 = TrnVertices4;
                }
                if (k == 4)
                {
                    limit1 = NTrns5;
                    TriVertices1 = TrnVertices5;
                }

                // Steps one triangle at a time; limit1 is the used count, never the array length,
                // so spare slots from growth are skipped.
                for (int i = 0; i < limit1; i = i + 3)
                {



                    // Distance from the camera to each of the three vertices.
                    t1 = TriVertices1[i].X - TrnA.CX;
                    t2 = TriVertices1[i].Y - TrnA.CY;
                    t3 = TriVertices1[i].Z - TrnA.CZ;
                    d1 = Math.Sqrt(t1 * t1 + t2 * t2 + t3 * t3);
                    t1 = TriVertices1[i + 1].X - TrnA.CX;
                    t2 = TriVertices1[i + 1].Y - TrnA.CY;
                    t3 = TriVertices1[i + 1].Z - TrnA.CZ;
                    d2 = Math.Sqrt(t1 * t1 + t2 * t2 + t3 * t3);
                    t1 = TriVertices1[i + 2].X - TrnA.CX;
                    t2 = TriVertices1[i + 2].Y - TrnA.CY;
                    t3 = TriVertices1[i + 2].Z - TrnA.CZ;
                    d3 = Math.Sqrt(t1 * t1 + t2 * t2 + t3 * t3);
                    // A triangle whose three vertices all lie within 0.01 of the camera is
                    // skipped; this removes the triangles the Update methods collapsed onto the
                    // camera.
                    if (d1 > 0.01 | d2 > 0.01 | d3 > 0.01)
                    {

                        // Unit vector from the camera to the first vertex; if that vertex sits
                        // exactly on the camera, d1 is zero, the quotients are NaN, the comparison
                        // below is false and the triangle is dropped.
                        d01 = (TriVertices1[i].X - TrnA.CX) / d1;
                        d02 = (TriVertices1[i].Y - TrnA.CY) / d1;
                        d03 = (TriVertices1[i].Z - TrnA.CZ) / d1;
                        // The dot product with the forward axis is the cosine of the angle off the
                        // view direction, compared against maxa; only the first vertex is tested.
                        if ((d01 * TrnA.DAX + d02 * TrnA.DAY + d03 * TrnA.DAZ > maxa | d2 > 4000 & i % 3 != 0))
                        {

                            TrnVertices6[j] = TriVertices1[i];
                            j++;
                            TrnVertices6[j] = TriVertices1[i + 1];
                            j++;
                            TrnVertices6[j] = TriVertices1[i + 2];
                            j++;
                        }
                    }



                }


            }
            // Only the first j slots of TrnVertices6 are filled; OrderPoints reads no further than
            // this.
            NTrns6 = j;
            // Replaces the merged array with one in far-to-near order, so blended triangles are
            // drawn behind-to-front.
            TrnVertices6 = OrderPoints(TrnVertices6, NTrns6, Update);



            // Clearing the target every frame is needed because the back buffer is discarded on
            // Present.
            device.Clear(ClearFlags.Target, BackCol, 1, 0);
            device.BeginScene();
            // Standard alpha blending: source times its alpha plus destination times one minus
            // that alpha, so vertex alpha 0 leaves the pixel unchanged.
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            device.VertexFormat = CustomVertex.PositionColored.Format;
            device.RenderState.CullMode = Cull.Clockwise;
            // Skipped when nothing survived culling, since a draw of zero primitives is not
            // issued.
            if (TrnVertices6 != null && NTrns6 > 0)
            {
                device.DrawUserPrimitives(PrimitiveType.TriangleList, NTrns6 / 3, TrnVertices6);
            }
            Frames++;

            // Averages over windows longer than one second; Abs keeps the difference positive if
            // the tick count wraps, e.g. 45 frames over 1500 ms gives 45 * 1000 / 1500 = 30 fps.
            if (Math.Abs(Environment.TickCount - LastTickCount) > 1000)
            {
                LastFrameRate = Frames * 1000 / (float)Math.Abs(Environment.TickCount - LastTickCount);
                LastTickCount = Environment.TickCount;
                Frames = 0;
            }

            // Overlay text uses fixed pixel positions that do not follow the form size.
            text.DrawText(null, String.Format("Framerate : {0:0.00} fps", LastFrameRate),
                new Point(10, 430), Color.Red);
            text.DrawText(null, String.Format("X Speed : " +
                ((Int64)STShip.RealVx).ToString()),

                new Point(10, 400), Color.Red);
            text.DrawText(null, String.Format("Y Speed : " +
                    ((Int64)STShip.RealVy).ToString()),

                new Point(10, 370), Color.Red);
            text.DrawText(null, String.Format("Z Speed : " +
                    ((Int64)STShip.RealVz).ToString()),

                new Point(10, 340), Color.Red);
            text.DrawText(null, String.Format("Real X Speed : " +
                    ((Int64)STShip.VX).ToString()),

                new Point(100, 400), Color.Green);
            text.DrawText(null, String.Format("Real Y Speed : " +
                    ((Int64)(STShip.VY)).ToString()),

                new Point(100, 370), Color.Green);
            text.DrawText(null, String.Format("Real Z Speed : " +
                    ((Int64)STShip.VZ).ToString()),

                new Point(100, 340), Color.Green);
            // Each G component is divided by its matching MG value and truncated to a whole
            // number.
            text.DrawText(null, String.Format("GX : " +
                    ((Int64)(STShip.Gx/STShip.MGx)).ToString()),

                new Point(420, 400), Color.Blue);
            text.DrawText(null, String.Format("GY : " +
                    ((Int64)((STShip.Gy / STShip.MGy))).ToString()),

                new Point(420, 370), Color.Blue);
            text.DrawText(null, String.Format("GZ : " +
                    ((Int64)(STShip.Gz / STShip.MGz)).ToString()),

                new Point(420, 340), Color.Blue);

            // The altitude line is left out whenever dist is NaN, and otherwise rounded to one
            // decimal place.
            if (!double.IsNaN(dist))
            {
                text.DrawText(null, String.Format("Alt : " +
                    (Math.Round(dist, 1).ToString())),

                new Point(420, 280), Color.Indigo);
            }
            // Present must follow EndScene; it copies the back buffer to the form.
            device.EndScene();
            device.Present();




        }


        /// <summary>
        /// Returns the unit normal of the triangle as the cross product of P1-P2 and P1-P3; for P1
        /// (0,0,0), P2 (1,0,0), P3 (0,1,0) it gives (0,0,1).
        /// </summary>
        public Vector GenerateNormals(double X1, double Y1, double Z1,
            double X2, double Y2, double Z2,
            double X3, double Y3, double Z3)
        {
            float nX, nY, nZ, NrmlVec;
            Vector Vec1 = new Vector();
            Vector Vec2 = new Vector();
            Vector Nr = new Vector();


            // Both edge vectors start at the first point, so swapping P2 and P3 flips the normal.
            Vec1.dX = (float)(X1 - X2);
            Vec1.dY = (float)(Y1 - Y2);
            Vec1.dZ = (float)(Z1 - Z2);
            Vec2.dX = (float)(X1 - X3);
            Vec2.dY = (float)(Y1 - Y3);
            Vec2.dZ = (float)(Z1 - Z3);
            // Cross product Vec1 x Vec2, component by component.
            nX = (float)(Vec1.dY * Vec2.dZ - Vec1.dZ * Vec2.dY);
            nY = (float)(Vec1.dZ * Vec2.dX - Vec1.dX * Vec2.dZ);
            nZ = (float)(Vec1.dX * Vec2.dY - Vec1.dY * Vec2.dX);
            // For a degenerate triangle with collinear points the length is zero and the divisions
            // below yield NaN components.
            NrmlVec = System.Convert.ToSingle(Math.Sqrt(nX * nX + nY * nY + nZ * nZ));
            nX /= NrmlVec;
            nY /= NrmlVec;
            nZ /= NrmlVec;
            Nr.dX = nX;
            Nr.dY = nY;
            Nr.dZ = nZ;
            return Nr;
        }
        /// <summary>
        /// Reorders whole triangles by the distance from the camera to each triangle's first
        /// vertex, farthest first, and returns a new array of cnt vertices; cnt is expected to be a
        /// multiple of three.
        /// </summary>
        public CustomVertex.PositionColored[] OrderPoints(CustomVertex.PositionColored[] TrnVertices, long cnt, bool Update)
        {


            // Number of triangles; any trailing vertices beyond a whole triangle are not sorted.
            long d1 = cnt / 3;
            OrderPt[] Trg = new OrderPt[d1];


            List = new long[d1];
            for (long i = 0; i < d1; i = i + 1)
            {
                Trg[i] = new OrderPt();
                // Euclidean distance from the camera to the first vertex, used as the triangle's
                // sort key.
                Trg[i].pz = Math.Pow(Math.Pow(TrnVertices[i * 3].X - TrnA.CX, 2) +
                    Math.Pow(TrnVertices[i * 3].Y - TrnA.CY, 2) +
                    Math.Pow(TrnVertices[i * 3].Z - TrnA.CZ, 2), .5);
                Trg[i].id = i;
                List[i] = i;
            }
            // The result is also kept in the public List field.
            List = OrderPts_Sub1(List, Trg);

            // A fresh array, so the input buffer is left in its original order.
            CustomVertex.PositionColored[] TrnVertices1 =
                new CustomVertex.PositionColored[cnt];

            // Triangle i of the output is triangle List[i] of the input, its three vertices copied
            // together.
            if (List != null)
                for (int i = 0; i < List.Length; i = i + 1)
                {
                    int l = i * 3;
                    int j = (int)(List[i] * 3);
                    TrnVertices1[l] = TrnVertices[j];
                    TrnVertices1[l + 1] = TrnVertices[j + 1];
                    TrnVertices1[l + 2] = TrnVertices[j + 2];
                }

            return TrnVertices1;
        }


        /// <summary>
        /// Bucket sort of triangle indices by descending pz; it overwrites and returns LList
        /// itself, so callers receive the same array reordered.
        /// </summary>
        public long[] OrderPts_Sub1(long[] LList, OrderPt[] trg)
        {
            // Two buckets per entry, capped at 700; e.g. 4 entries give 8 buckets, 1000 entries
            // give 700.
            int n1 = LList.Length * 2;
            if (n1 > 700) { n1 = 700; }
            // -1 marks min and max as not set yet; distances are never negative, so it cannot
            // clash with a real value.
            double pzMax = -1, pzMin = -1;
            long[] n2 = new long[n1];
            long[][] Array = new long[n1][];
            long[] id = new long[LList.Length];
            for (int i = 0; i < LList.Length; i = i + 1)
            {


                if (pzMin == -1 | pzMin > trg[LList[i]].pz) { pzMin = trg[LList[i]].pz; }
                if (pzMax == -1 | pzMax < trg[LList[i]].pz) { pzMax = trg[LList[i]].pz; }


            }
            // When all distances lie within 2 units, the order is left as given; this also ends
            // the recursion and covers empty or single-entry lists.
            if (pzMax - pzMin > 2)
            {


                for (int i = 0; i < LList.Length; i = i + 1)
                {
                    // Farthest maps to bucket 0 and nearest to n1-1; with pz 10, 20, 30, 40 and 8
                    // buckets, 40 goes to 0, 30 to 2, 20 to 4 and 10 to 7.
                    id[i] = (long)((1.0f - ((trg[LList[i]].pz - pzMin) / (pzMax - pzMin))) * (n1 - 1));
                    n2[id[i]]++;

                }
                // Buckets are sized from the counts, then the counts are rewound to zero to serve
                // as fill positions.
                for (int i = 0; i < n1; i = i + 1)
                {
                    if (n2[i] > 0) { Array[i] = new long[n2[i]]; }
                    n2[i] = 0;
                }
                // Stores trg's id rather than the entry itself; OrderPoints sets id equal to the
                // index, so both agree.
                for (int i = 0; i < LList.Length; i = i + 1)
                {
                    Array[id[i]][n2[id[i]]] = trg[LList[i]].id;
                    n2[id[i]]++;
                }

                // Only the three nearest buckets are refined: large ones by recursion, small ones
                // by the insertion step in OrderPts_Sub2, while farther buckets keep their input
                // order.
                for (int i = n1 - 3; i < n1; i = i + 1)
                {
                    if (Array[i] != null)
                    {
                        if (Array[i].Length > 10)
                        {

                            Array[i] = OrderPts_Sub1(Array[i], trg);
                        }
                        else if (Array[i].Length > 1)
                        {
                            Array[i] = OrderPts_Sub2(Array[i], trg);
                        }
                    }
                }
                // Concatenates the buckets from farthest to nearest back into LList.
                long l1 = 0;
                for (int i = 0; i < n1; i = i + 1)
                {
                    if (Array[i] != null)
                        for (int j = 0; j < Array[i].Length; j = j + 1)
                        {
                            LList[l1] = Array[i][j];
                            l1++;
                        }

                }
                return LList;




            }
            // Returned unchanged when the distances span no more than 2.
            return LList;


        }
        /// <summary>
        /// Sorts a short index list by descending pz into a new array, carrying each new entry down
        /// and swapping it with any smaller key it passes.
        /// </summary>
        public long[] OrderPts_Sub2(long[] List, OrderPt[] trg)
        {

            int n1 = List.Length;

            // -1 marks an empty slot; every slot is filled by the end because each entry ends up
            // in the first free one.
            long[] ListResult = new long[List.Length];
            for (int j = 0; j < ListResult.Length; j = j + 1)
            {
                ListResult[j] = -1;
            }


            // Example with keys 5, 9, 7: 5 goes to slot 0; 9 displaces 5, which moves to slot 1; 7
            // passes 9, displaces 5 from slot 1, and 5 lands in slot 2, giving 9, 7, 5.
            for (int j = 0; j < List.Length; j = j + 1)
            {
                double pzx = trg[List[j]].pz;
                long idx = List[j];
                for (int k = 0; k < ListResult.Length; k = k + 1)
                {

                    if (ListResult[k] == -1)
                    {
                        ListResult[k] = idx;
                        break;
                    }
                    else
                    {
                        // Strictly smaller keys are displaced, so equal keys keep the order in
                        // which they arrived.
                        if (trg[ListResult[k]].pz < pzx)
                        {
                            long d1 = ListResult[k];
                            pzx = trg[ListResult[k]].pz;
                            ListResult[k] = idx;
                            idx = d1;
                        }
                    }
                }
            }
            // Cost grows with the square of the length; OrderPts_Sub1 sends it at most ten
            // entries.
            return ListResult;

        }
    }
}
