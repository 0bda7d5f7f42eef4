/*
 * Builds a simulated solar system in a Windows Forms window, then advances and draws it on a
 * timer. Form1_Load fills PantGame.Space through the body-creation methods below. It then shifts
 * every ship position so that Ships[0] sits at the origin; Ships[0] is the ship whose transform
 * becomes PantGame.Trn_p and which is handed to Representar. Each timer1_Tick decides whether
 * cached module geometry must be refreshed, runs the Space calculations, rebuilds per-module lists
 * of nearby modules and reaching lights, and picks the closest atmosphere around the viewer to set
 * fog and sky colour before drawing. KeyPress and KeyDown change detail, steering, speed and
 * position of Ships[0], and most of them set ActualizeVal to -1 to force that refresh.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace SpaceExplorer
{
	/// <summary>
	/// Description résumée de Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// The one Pantalla instance through which all state is reached: Space with its Ships and
		/// Aster arrays and their counts, the LightP array, D3DFunctions and the drawing calls.
		/// Form1_Load calls Initialize(this) on it before touching Space.
		/// </summary>
		private Pantalla PantGame = new Pantalla();
		/// <summary>
		/// Created in InitializeComponent inside components, with Interval 1 and Tick wired to
		/// timer1_Tick. It is enabled only near the end of Form1_Load.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Holds whether the previous tick found the viewer inside an atmosphere (UFC). When the
		/// current tick's answer differs, ActualizeVal is set to -1 so the scene is rebuilt on the
		/// switch.
		/// </summary>
		private bool LastFog = false;

		/// <summary>
		/// Smoothed frame rate passed to Calculate1 each tick. Each tick it moves 5% of the way
		/// toward 1 + LastFrameRate, and it never drops below 1.
		/// </summary>
		private float AverageFrame;

		/// <summary>
		/// Detail value. Every tick copies it into rh of each projected module. Each
		/// GenerateInertPlanet call and two of the three comet-style calls also read it at the
		/// moment the body is made. '*' raises it by 10 and '/' lowers it by 10 only while it is
		/// above 71, so starting from 131 the lowest value reached is 71.
		/// </summary>
		public int GlobalDef = 131;

		/// <summary>
		/// Only builds the designer components. The scene itself is built in Form1_Load, which runs
		/// when the form raises its Load event.
		/// </summary>
		public Form1()
		{
			//
			// Requis pour la prise en charge du concepteur Windows Forms
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns timer1, because the timer was constructed with that container.
			// Disposing the container therefore also disposes the timer before the base form
			// releases its own resources.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Black form background, so any area the renderer leaves untouched shows as black.
			BackColor = Color.Black;

			// Must come before any use of PantGame.Space below, since every later line in this
			// method reads or fills Space.
			PantGame.Initialize(this);

			// ActualizeVal stays -1 while the scene is filled and is set to 95 further down,
			// before the timer can tick.
			PantGame.Space.ActualizeVal = -1;

			// First hand-built ship. AccX/AccY/AccZ, Mass and MaxV are set per ship. MGx, MGy and
			// MGz are the steps the key handlers add to or take from Gx, Gy and Gz when this ship
			// is Ships[0]. Its modules are added with GenerateModule before Generate_TShip hands
			// the ship to Space.
			TStarShip Artificial = new TStarShip();
			Artificial.Spec = true;
			Artificial.AccX = 500000;
			Artificial.AccY = 500000;
			Artificial.AccZ = 500000;
			Artificial.Mass = 100;
			Artificial.MaxV = 10000;
			Artificial.MGx = 0.015f;
			Artificial.MGy = 0.015f;
			Artificial.MGz = 0.015f;
			// GenerateModule takes the module's offset x, y, z, its radii x, y, z, its detail h
			// and its shape exponent c.
			Artificial.GenerateModule(0,0,0,50,25,5,12,1.5f);
			// Second module of the same ship. With the first module's x radius of 50, an x offset
			// of 55 puts this module's centre 5 units beyond that extent.
			Artificial.GenerateModule(55,0,15,30,5,9,12,1.5f);
			// After this call the variable is pointed at a fresh TStarShip, so each Generate_TShip
			// call receives its own object rather than one shared and later mutated.
			PantGame.Space.Generate_TShip(Artificial);

			// Second ship: acceleration and Mass are far larger and its MG steps are 0.00025
			// against 0.015, so one key press turns it a sixtieth as much as the first ship.
			Artificial = new TStarShip();
			Artificial.Spec = true;
			Artificial.AccX = 50000000;
			Artificial.AccY = 50000000;
			Artificial.AccZ = 50000000;
			Artificial.Mass = 2000000;
			Artificial.MaxV = 10000;
			Artificial.MGx = 0.00025f;
			Artificial.MGy = 0.00025f;
			Artificial.MGz = 0.00025f;
			Artificial.GenerateModule(3000,0,500,6000,1000,700,20,4);
			Artificial.GenerateModule(-700,-1700,0,2000,500,700,13,2);
			PantGame.Space.Generate_TShip(Artificial);

			// Third ship: zero acceleration on all axes, MaxV 200000, MG steps ten times those of
			// the first ship, and a single module with equal radii of 100.
			Artificial = new TStarShip();
			Artificial.Spec = true;
			Artificial.AccX = 0;
			Artificial.AccY = 0;
			Artificial.AccZ = 0;
			Artificial.Mass = 100;
			Artificial.MaxV = 200000;
			Artificial.MGx = 0.15f;
			Artificial.MGy = 0.15f;
			Artificial.MGz = 0.15f;
			Artificial.GenerateModule(0,0,0,100,100,100,13,2);
			PantGame.Space.Generate_TShip(Artificial);

			// A plain ship at the origin with fourth argument 0 and empty surface, atmosphere and
			// rings. The next line treats S_Count-1 as the entry just added and sets its Pilot to
			// false.
			PantGame.Space.GenerateShip(0,0,0,0,Color.White,new SurfaceFeatures(),new Atmosphere(),new Rings());
			PantGame.Space.Ships[PantGame.Space.S_Count-1].Pilot = false;			

			// A light of intensity 100 bound to the ship just added. Under the reach test in
			// timer1_Tick (Intensity/DC > 0.001), it lists only modules closer than 100000 units.
			PantGame.GenerateLight(1, 0, 0,100, 230,135,000,PantGame.Space.S_Count-1,-1);

			// The order of these calls fixes each body's index in Ships. The start position (P =
			// 6) and every F-key jump in Form1_KeyDown refer to bodies by index, so adding,
			// removing or reordering calls changes which body those numbers point at.
			sun(this);
			// Each val is an angle in units of pi, with the body placed at R·cos(val·pi) and
			// R·sin(val·pi) for that method's R. mercury's 2.7 is 2.7·pi, the same direction as
			// venus's 0.7·pi, but on a different circle.
			mercury(this,2.7f); venus(this,0.7f); earth(this, 1.1f);
			// moon is given earth's val, so it shares earth's X, and its Z is earth's Z plus
			// 362570000.
			moon(this,1.1f); mars(this, 2.0f);
			jupiter(this, 0.6f);
			// Moon methods take the parent's val plus their own val1. A second circle of the
			// moon's own radius, at angle val1·pi, is added to the parent's point. For io, val1
			// 1.6 gives cos ≈ 0.309 and sin ≈ -0.951, so the offset is about +130300000 in X and
			// -401000000 in Z.
			io(this,0.6f, 1.6f); ganymede(this,0.6f,1.3f); 
			europe(this,0.6f,1.55f); callisto(this,0.6f,2.1f);
			saturn(this, 1.7f);
			// GIRyz is applied to S_Count-1 straight after saturn, so it acts on that body before
			// its moons are appended. The same pattern follows uranus with 1 and neptune with 1.3.
			PantGame.Space.Ships[PantGame.Space.S_Count-1].Trn_e.GIRyz(0.2f);
			titan(this,1.7f,0.3f); iapetus(this,1.7f,1.1f); 
			enceladus_NR(this,1.7f,1.2f);
			uranus(this, 2.1f);
			PantGame.Space.Ships[PantGame.Space.S_Count-1].Trn_e.GIRyz(1f);
			ariel(this,2.1f,1.1f); oberon(this,2.1f,0.3f); titania(this,2.1f,2.3f); 
			neptune(this, 0.34f); 
			PantGame.Space.Ships[PantGame.Space.S_Count-1].Trn_e.GIRyz(1.3f);
			triton(this,0.34f,-0.3f);
			pluto(this, -0.94f); charon(this, -0.94f, 0.3f);
			// comet and asteroid use the same radius, 322000000000, with vals differing by about
			// 6e-7. That is roughly 1.9e-6 radians, which places the two bodies about 600000 units
			// apart, both close to X = 0.
			comet(this, 0.50000030f);
			asteroid(this, 0.4999997f);
			
			// A second comet-style body on the same circle at 0.9·pi.
			comet(this, 0.9f);

			// Index of the body used as the anchor for the starting position of Ships[0].
			int P = 6;

			// Ships[0] starts at offset (-15200000, -7950000, -9200000) from Ships[6]. After the
			// re-basing loop below, Ships[6] ends up at (15200000, 7950000, 9200000).
			PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-15200000;
			PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-7950000;
			PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-9200000;

			// 70 ships in a row along +Z, 10000 units to +X of Ships[0], each 25000 after the
			// last. Ship i sits at Z + 20000 + i·25000, so the last one (i = 69) is at Z +
			// 1745000. All use fourth argument 1 and an orange colour.
			for (int i = 0; i < 70; i++)
			{
				PantGame.Space.GenerateShip(PantGame.Space.Ships[0].X+10000,
					PantGame.Space.Ships[0].Y,
					PantGame.Space.Ships[0].Z+20000+i*25000,
					1,Color.FromArgb(255,155,55),new SurfaceFeatures(),new Atmosphere(),new Rings());
			}


			// 30 ships in a column along -Y, 50000 units to -X of Ships[0], each 350 below the
			// last. Ship i sits at Y - 1000 - i·350, so the last one (i = 29) is at Y - 11150. All
			// use fourth argument 0.
			for (int i = 0; i < 30; i++)
			{
				PantGame.Space.GenerateShip(PantGame.Space.Ships[0].X-50000,
					PantGame.Space.Ships[0].Y-1000-i*350,
					PantGame.Space.Ships[0].Z,
					0,Color.White,new SurfaceFeatures(),new Atmosphere(),new Rings());
			}

			// Enabling the timer before the re-basing loop is harmless here. A Windows Forms timer
			// raises Tick through the UI message loop, so no tick can run until Form1_Load
			// returns, by which time the positions are re-based.
			timer1.Enabled = true;

			// Seeds both values at 25, so the first tick blends 0.95·25 + 0.05·26 = 25.05 instead
			// of climbing from zero.
			PantGame.D3DFunctions.LastFrameRate = 25;
			AverageFrame = 25;

			// 95 is not negative, so the first tick does not take the forced-update path. Whether
			// that tick updates depends on 95 being a multiple of Dvs and on the module checks.
			PantGame.Space.ActualizeVal = 95;

			// Re-bases every other ship so coordinates become relative to Ships[0]. Both the ship
			// position and its Trn_e centre are shifted, keeping the two copies in step. Index 0
			// is skipped because zeroing it inside the loop would make every later ship subtract
			// zero.
			for (int i = 0; i < PantGame.Space.S_Count; i++)
			{
				if (i!=0)
				{
					PantGame.Space.Ships[i].X -= PantGame.Space.Ships[0].X;
					PantGame.Space.Ships[i].Trn_e.CX -= PantGame.Space.Ships[0].X;
					PantGame.Space.Ships[i].Y -= PantGame.Space.Ships[0].Y;
					PantGame.Space.Ships[i].Trn_e.CY -= PantGame.Space.Ships[0].Y;
					PantGame.Space.Ships[i].Z -= PantGame.Space.Ships[0].Z;
					PantGame.Space.Ships[i].Trn_e.CZ -= PantGame.Space.Ships[0].Z;
				}
			}

			// Ships[0] is set to the origin only after the loop has finished reading its old
			// position.
			PantGame.Space.Ships[0].X = 0;
			PantGame.Space.Ships[0].Y = 0;
			PantGame.Space.Ships[0].Z = 0;
		}

		/// <summary>
		/// Container that owns timer1, released in Dispose.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Runs one simulation step, and is also called directly, twice in a row, by every F-key
		/// jump. The order is: smooth the frame rate; set Space.Update from ActualizeVal; flag
		/// modules whose view from Ships[0] has changed; run Calculate2 and Calculate1; rebuild
		/// per-module lists of neighbours and lights; move ship-bound lights; choose the closest
		/// atmosphere for fog; draw.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Adding 1 keeps the sample positive even when LastFrameRate is 0.
			float SRV = 1+PantGame.D3DFunctions.LastFrameRate;

			// Exponential smoothing. With AverageFrame 25 and LastFrameRate 45, SRV is 46 and the
			// new value is 23.75 + 2.3 = 26.05.
			AverageFrame = AverageFrame*0.95f + SRV*0.05f;
			
			// Floor of 1, so Calculate1 never receives zero or a negative rate.
			if (AverageFrame < 1) {AverageFrame = 1;}

			// When both values are integers, the integer and float quotients match only when
			// ActualizeVal is a multiple of Dvs. With Dvs 7, 14 gives 2 == 2.0 (update) and 15
			// gives 2 != 2.142 (no update). Any negative ActualizeVal forces an update.
			PantGame.Space.Update = ((PantGame.Space.ActualizeVal/PantGame.Space.Dvs 
				== (PantGame.Space.ActualizeVal/(float)PantGame.Space.Dvs)) || (PantGame.Space.ActualizeVal < 0));

			// Zero matches the multiple test on every tick, so it is moved to 1 after one use. A
			// -1 therefore updates on exactly two ticks: on the -1 tick (which then becomes 0) and
			// on the 0 tick (which then becomes 1).
			if (PantGame.Space.ActualizeVal == 0){PantGame.Space.ActualizeVal = 1;}

			// Negative values climb by one per tick, so -3 would force three forced ticks and then
			// the zero tick.
			if (PantGame.Space.ActualizeVal < 0) {PantGame.Space.ActualizeVal +=1;}

			// For every projected module, the current direction and distance from Ships[0] are
			// compared with two stored snapshots (LF and LF2). Movement past the thresholds
			// triggers a refresh.
			for (int i = 0; i < PantGame.Space.S_Count; i++)
			{
				for (int j = 0; j < PantGame.Space.Ships[i].M_Count; j++)
				{
					if (PantGame.Space.Ships[i].Modules[j].Projected)
					{
						// RMED is the mean of the module's three radii, used as its size scale.
						double RX = PantGame.Space.Ships[i].Modules[j].RadiX + PantGame.Space.Ships[i].Modules[j].RadiY + PantGame.Space.Ships[i].Modules[j].RadiZ;
						double RMED = RX/3;
						// Vector from Ships[0] to the module centre.
						double DX = PantGame.Space.Ships[i].Modules[j].X - PantGame.Space.Ships[0].X;
						double DY = PantGame.Space.Ships[i].Modules[j].Y - PantGame.Space.Ships[0].Y;
						double DZ = PantGame.Space.Ships[i].Modules[j].Z - PantGame.Space.Ships[0].Z;
						double DD = Math.Sqrt((double) DX*DX + DY*DY + DZ*DZ);
						// A zero distance is replaced by 1 so the normalisation below does not
						// divide by zero; the direction then stays (0,0,0).
						if (DD == 0) {DD = 1;}
						DX /= DD; DY /= DD; DZ /= DD;
						// Interval grows with the distance from the module's surface scale. With
						// RMED 1000 and DD 3000 it is 1 + 2000/1000 = 3; at DD equal to RMED it is
						// 1.
						double Interval = 1 + (double) Math.Abs(DD-RMED)/(double) RMED;
						// The cap of 150 also switches off the distance tests below, since they
						// require Interval < 150.
						if (Interval > 150) {Interval = 150;}
						// The |cosine| between the current and stored directions is raised to
						// 1/Interval, pushing it toward 1 for distant modules. A cosine of 0.99
						// gives about 0.9967 at Interval 3 (refresh) but about 0.99993 at Interval
						// 150 (no refresh).
						double RelAngle = Math.Pow((double) Math.Abs(DX*PantGame.Space.Ships[i].Modules[j].LFX + DY*PantGame.Space.Ships[i].Modules[j].LFY + DZ*PantGame.Space.Ships[i].Modules[j].LFZ),(double) 1.0/Interval);
						double RelDist = (double) Math.Abs(PantGame.Space.Ships[i].Modules[j].LFD-DD)/Math.Pow((double) Interval*40,6);
						double NRelAngle = (double) Math.Pow((double) Math.Abs(DX*PantGame.Space.Ships[i].Modules[j].LFX2 + DY*PantGame.Space.Ships[i].Modules[j].LFY2 + DZ*PantGame.Space.Ships[i].Modules[j].LFZ2),(double) 1.0/Interval);
						// The divisor here is (10·Interval)^5. At Interval 3 that is 30^5 =
						// 24300000, so a change of more than 2430000 exceeds 0.1.
						double NRelDist = (double) Math.Abs(PantGame.Space.Ships[i].Modules[j].LFD2-DD)/Math.Pow((double) Interval*10,5);
						// Because && binds tighter than ||, this reads as: angle test alone, OR
						// (either distance test AND Interval < 150). A hit sets ActualizeVal to
						// -1, so this tick and the next both update, and it stores a new first
						// snapshot while leaving LF2 as it was.
						if ((RelAngle < 0.9999) || ((RelDist > 1) || (Math.Abs(PantGame.Space.Ships[i].Modules[j].LFD-DD) > (double) RMED)) && (Interval < 150))
						{
							PantGame.Space.ActualizeVal = -1;
							PantGame.Space.Update = true;
							PantGame.Space.Ships[i].Modules[j].LFX = DX;
							PantGame.Space.Ships[i].Modules[j].LFY = DY;
							PantGame.Space.Ships[i].Modules[j].LFZ = DZ;
							PantGame.Space.Ships[i].Modules[j].LFD = DD;
						}
						else
						{
							// The finer tier, reached only when the coarse test does not fire. It
							// parses the same way: angle < 0.999999 alone, or NRelDist > 0.1
							// together with Interval < 150. It turns on Update for this tick only,
							// without touching ActualizeVal, and stores the second snapshot.
							if ((NRelAngle < 0.999999) || (NRelDist > 0.1) && (Interval < 150))
							{
								PantGame.Space.Update = true;
								PantGame.Space.Ships[i].Modules[j].LFX2 = DX;
								PantGame.Space.Ships[i].Modules[j].LFY2 = DY;
								PantGame.Space.Ships[i].Modules[j].LFZ2 = DZ;
								PantGame.Space.Ships[i].Modules[j].LFD2 = DD;
							}
						}
					}
				}
			}

			// The module checks above measured positions from before these two calls. Calculate1
			// receives the smoothed frame rate.
			PantGame.Space.Calculate2();
			PantGame.Space.Calculate1(AverageFrame);
			// Taken after both Calculate calls. From here on, Trn_p.CX/CY/CZ is used as the viewer
			// position for rings, atmosphere and fog.
			PantGame.Trn_p = PantGame.Space.Ships[0].Trn_e;

			// VM, VN, PVN, Inter2, SDE and MDE describe the chosen atmosphere. DN is its surface
			// distance, and 0 means none found yet. The colours default to black, so with no
			// atmosphere the sky stays black.
			float VM=0, VN=0;
			double DN = 0;
			float PVN = 0;
			float Inter2 = 0;
			int SDE = 0,MDE = 0;
			Color FogCol = Color.Black;
			Color SkyCol = Color.Black;
			bool Cloudy = false;

			// Light lists of asteroid modules are replaced each tick, so a light found in an
			// earlier tick is not kept; the light loop below refills them.
			for (int i = 0; i < PantGame.Space.A_Count; i++)
			{
				PantGame.Space.Aster[i].Modules.DtLi = new DataList();
			}

			for (int i = 0; i < PantGame.Space.S_Count; i++)
			{
				for (int j = 0; j < PantGame.Space.Ships[i].M_Count; j++)
				{
					if (PantGame.Space.Ships[i].Modules[j].Projected)
					{
						// Only projected modules get rh reset from GlobalDef. A '*' or '/' press
						// therefore reaches them on the next tick.
						PantGame.Space.Ships[i].Modules[j].rh = GlobalDef;
					}

					// Fresh light, neighbour-ship and neighbour-module lists for every module,
					// refilled by the loops below.
					PantGame.Space.Ships[i].Modules[j].DtLi = new DataList();
					PantGame.Space.Ships[i].Modules[j].DtCo1 = new DataList();
					PantGame.Space.Ships[i].Modules[j].DtCo2 = new DataList();
					if (PantGame.Space.Ships[i].Modules[j].Anell.Exist)
					{
						double[] Gnl = PantGame.Space.Ships[i].Modules[j].Trn.CalculateOb_Pr(PantGame.Trn_p.CX,
							PantGame.Trn_p.CY,PantGame.Trn_p.CZ);
						PantGame.Space.Ships[i].Modules[j].Anell.PX = Gnl[0];
						PantGame.Space.Ships[i].Modules[j].Anell.PY = Gnl[1];
						PantGame.Space.Ships[i].Modules[j].Anell.PZ = Gnl[2];
					}
				}
			}

			// Checks all ordered pairs of ships, so (i, j) and (j, i) are both visited and close
			// modules get entries on both sides; the cost is S_Count² distance checks.
			for (int i = 0; i < PantGame.Space.S_Count; i++)
			{
				for (int j = 0; j < PantGame.Space.S_Count; j++)
				{
					double dd = Math.Sqrt((double) ((PantGame.Space.Ships[i].X -
						PantGame.Space.Ships[j].X) * (PantGame.Space.Ships[i].X - PantGame.Space.Ships[j].X)
						+ (PantGame.Space.Ships[i].Y - PantGame.Space.Ships[j].Y)*(PantGame.Space.Ships[i].Y - PantGame.Space.Ships[j].Y)
						+ (PantGame.Space.Ships[i].Z - PantGame.Space.Ships[j].Z)*(PantGame.Space.Ships[i].Z - PantGame.Space.Ships[j].Z)));
					// Broad test: ship centres closer than the sum of their ExtRad. The dd > 0
					// condition skips a ship against itself, and also two ships at exactly the
					// same point.
					if (dd < (PantGame.Space.Ships[i].ExtRad + PantGame.Space.Ships[j].ExtRad) && (dd > 0))
					{
						for (int m = 0; m < PantGame.Space.Ships[i].M_Count; m++)
						{
							// Ring modules are left out of contact and atmosphere tests on both
							// sides.
							if (!(PantGame.Space.Ships[i].Modules[m].Anell.Exist))
							{
								for (int mm = 0; mm < PantGame.Space.Ships[j].M_Count; mm++)
								{
									if (!(PantGame.Space.Ships[j].Modules[mm].Anell.Exist))
									{
										// dd is reused for the module distance; the ship-level
										// test that used it has already been evaluated.
										dd = Math.Sqrt((double) 
											((PantGame.Space.Ships[i].Modules[m].X
											-PantGame.Space.Ships[j].Modules[mm].X)*(PantGame.Space.Ships[i].Modules[m].X
											-PantGame.Space.Ships[j].Modules[mm].X)+
											(PantGame.Space.Ships[i].Modules[m].Y
											-PantGame.Space.Ships[j].Modules[mm].Y)*(PantGame.Space.Ships[i].Modules[m].Y
											-PantGame.Space.Ships[j].Modules[mm].Y)+
											(PantGame.Space.Ships[i].Modules[m].Z
											-PantGame.Space.Ships[j].Modules[mm].Z)*(PantGame.Space.Ships[i].Modules[m].Z
											-PantGame.Space.Ships[j].Modules[mm].Z)));
										// Modules within the sum of their maxR: DtCo1 receives the
										// other ship's index and DtCo2 the other module's index in
										// the same step, so entries at the same position in the
										// two lists name one module.
										if (dd < (PantGame.Space.Ships[i].Modules[m].maxR + PantGame.Space.Ships[j].Modules[mm].maxR))
										{
											PantGame.Space.Ships[i].Modules[m].DtCo1.GenerateDT(j);
											PantGame.Space.Ships[i].Modules[m].DtCo2.GenerateDT(mm);
										}

										// Only a module without its own atmosphere receives a
										// value from a neighbouring module's atmosphere.
										if ((PantGame.Space.Ships[j].Modules[mm].Atmos.Exist) 
											&& !(PantGame.Space.Ships[i].Modules[m].Atmos.Exist))
										{
											// sv scales with the neighbour's ViewRange and is
											// capped at 1. ViewRange 150000 gives 1.33, capped to
											// 1; ViewRange 400000 gives 0.5.
											float sv = 200000f / PantGame.Space.Ships[j].Modules[mm].Atmos.ViewRange;
											if (sv > 1) {sv = 1;}
											// Surface distance from the neighbour module to this
											// module's centre; the last argument is 0, as in every
											// SurfDist1 call here.
											dd = PantGame.Space.Ships[j].Modules[mm].SurfDist1(PantGame.Space.Ships[i].Modules[m].X,
												PantGame.Space.Ships[i].Modules[m].Y,PantGame.Space.Ships[i].Modules[m].Z,0);
											// Depth into the neighbour's atmosphere as a fraction.
											// At a quarter of AtmRange, 1 - 0.25 = 0.75, then
											// multiplied by sv. Outside AtmRange the value turns
											// negative. A later matching pair overwrites it.
											PantGame.Space.Ships[i].Modules[m].IntAt1 = (float) (1-dd/PantGame.Space.Ships[j].Modules[mm].Atmos.AtmRange);
										
											PantGame.Space.Ships[i].Modules[m].IntAt1 *= sv;
										}
									}
								}
							}
						}
					}
				}
			}

			// For each light, the modules it reaches get its index added to their DtLi list.
			// Lights bound to a ship are then moved with that ship.
			for (int i = 0; i < PantGame.LightP.Length; i++)
			{
				for (int j = 0; j < PantGame.Space.A_Count; j++)
				{
					double DC = PantGame.Space.Aster[j].Modules.AtmDist(PantGame.LightP[i].X,PantGame.LightP[i].Y,PantGame.LightP[i].Z);
					// Reach rule: DC > 0 and Intensity/DC > 0.001, i.e. DC < 1000·Intensity; DC ==
					// 0 always counts and a negative DC never does. Intensity 100 reaches DC <
					// 100000, while 30000000000 reaches DC < 3e13.
					if (((DC > 0) && (PantGame.LightP[i].Intensity/DC > 0.001)) || (DC == 0))
					{
						PantGame.Space.Aster[j].Modules.DtLi.GenerateDT(i);
					}
				}

				for (int j = 0; j < PantGame.Space.S_Count; j++)
				{
					for (int m = 0; m < PantGame.Space.Ships[j].M_Count; m++)
					{
						double DC = PantGame.Space.Ships[j].Modules[m].SurfDist1(PantGame.LightP[i].X,
							PantGame.LightP[i].Y, PantGame.LightP[i].Z,0);
						// Same reach rule for ship modules, measured with SurfDist1.
						if (((DC > 0) && (PantGame.LightP[i].Intensity/DC > 0.001)) || (DC == 0))
						{
							PantGame.Space.Ships[j].Modules[m].DtLi.GenerateDT(i);
						}
					}
				}

				// Re-positions a light bound to ship Obi. This happens after the lists above were
				// built, so this tick's lists used the light's previous position.
				if ((PantGame.LightP[i].Obi != -1) || (PantGame.LightP[i].Lii != -1))
				{
					int SC = PantGame.LightP[i].Obi; int LC = PantGame.LightP[i].Lii;
					// Position is the ship centre plus the offset PX, PY, PZ along the ship's
					// three axes (DA, DB, DC). With PX 100, PY = PZ = 0 and axis A = (1,0,0), the
					// light sits 100 units along +X from the ship.
					PantGame.LightP[i].X = PantGame.Space.Ships[SC].X + 
						PantGame.Space.Ships[SC].Trn_e.DAX*PantGame.LightP[i].PX 
						+ PantGame.Space.Ships[SC].Trn_e.DBX*PantGame.LightP[i].PY 
						+ PantGame.Space.Ships[SC].Trn_e.DCX*PantGame.LightP[i].PZ;
					PantGame.LightP[i].Y = PantGame.Space.Ships[SC].Y + 
						PantGame.Space.Ships[SC].Trn_e.DAY*PantGame.LightP[i].PX 
						+ PantGame.Space.Ships[SC].Trn_e.DBY*PantGame.LightP[i].PY 
						+ PantGame.Space.Ships[SC].Trn_e.DCY*PantGame.LightP[i].PZ;
					PantGame.LightP[i].Z = PantGame.Space.Ships[SC].Z + 
						PantGame.Space.Ships[SC].Trn_e.DAZ*PantGame.LightP[i].PX 
						+ PantGame.Space.Ships[SC].Trn_e.DBZ*PantGame.LightP[i].PY 
						+ PantGame.Space.Ships[SC].Trn_e.DCZ*PantGame.LightP[i].PZ;
				}
			}

			// Becomes true when the viewer is inside some atmosphere's AtmRange; it drives fog,
			// LastFog and the DN passed to drawing.
			bool UFC = false;

			PantGame.Space.Dvs = 7;

			// Searches all modules that have an atmosphere and no ring for the one whose surface
			// is closest to the viewer.
			for (int i = 0; i < PantGame.Space.S_Count; i++)
			{
				for (int j = 0; j < PantGame.Space.Ships[i].M_Count; j++)
				{
					if (PantGame.Space.Ships[i].Modules[j].Atmos.Exist)
					{
						if (!(PantGame.Space.Ships[i].Modules[j].Anell.Exist))
						{
							// DC from AtmDist1 and DE from SurfDist1, both measured at the viewer
							// position.
							double DC = PantGame.Space.Ships[i].Modules[j].AtmDist1(PantGame.Trn_p.CX,
								PantGame.Trn_p.CY, PantGame.Trn_p.CZ);
							double DE = PantGame.Space.Ships[i].Modules[j].SurfDist1(PantGame.Trn_p.CX,
								PantGame.Trn_p.CY, PantGame.Trn_p.CZ,0);
							// Accepted only inside AtmRange, and only if closer than the best so
							// far (DN == 0 means none yet). A later module replaces the choice
							// only when nearer.
							if (((DN > DE) || (DN == 0)) && (DE < PantGame.Space.Ships[i].Modules[j].Atmos.AtmRange))
							{
								DN = DE;
								// Records the chosen ship and module and its ExtRad. Obser is a
								// copy of the viewer position handed to AtmColor for the fog
								// colour.
								VM = (float) PantGame.Space.Ships[i].ExtRad; UFC = true;
								Point3D Obser = new Point3D(0);
								Obser.X = PantGame.Trn_p.CX;
								Obser.Y = PantGame.Trn_p.CY;
								Obser.Z = PantGame.Trn_p.CZ;
								MDE = j;
								SDE = i;
								FogCol = PantGame.AtmColor(Obser,PantGame.Space.Ships[i].Modules[j]);
								VN  = PantGame.Space.Ships[i].Modules[j].Atmos.ViewRange;
								PVN = PantGame.Space.Ships[i].Modules[j].Atmos.AtmRange;
								// Base fog strength from the two distances. DE 30000 with DC
								// 120000 gives 0.75.
								Inter2 = (float) (1 - DE/DC);
								// Cleared for the chosen module each time; only the deep-cloud
								// branch below sets it true again.
								PantGame.Space.Ships[i].Modules[j].UnderCloud = false;
								if (PantGame.Space.Ships[i].Modules[j].Atmos.Cloudy)
								{
									Cloudy = PantGame.Space.Ships[i].Modules[j].Atmos.Cloudy;
									// Element 4 of Cloud's result at the viewer is used as Minc.
									// Difup on the next lines is negative when DN lies below Minc
									// + CloudAura: DN 300000, Minc 290000 and aura 20000 give
									// -10000.
									double Minc = PantGame.Space.Ships[i].Modules[j].Cloud(0,PantGame.Trn_p.CX,PantGame.Trn_p.CY,PantGame.Trn_p.CZ,0)[4];
									float CAu = PantGame.Space.Ships[i].Modules[j].Atmos.CloudAura;
									float Difup = (float) (DN - Minc - CAu);
									if (Difup < 0)
									{
										float CView = PantGame.Space.Ships[i].Modules[j].Atmos.CloudView;
										// Thickness of the cloud layer, AltCloud minus LowCloud,
										// used to scale depth below the aura.
										float LayerThickness = PantGame.Space.Ships[i].Modules[j].Atmos.AltCloud - PantGame.Space.Ships[i].Modules[j].Atmos.LowCloud;
										// PAC starts at the viewer position. HiperRadius and
										// LightApp are called on it, and PAC.Color is read
										// afterwards for the cloud colour.
										Point3D PAC = new Point3D(0);
										PAC.X = PantGame.Trn_p.CX; PAC.Y = PantGame.Trn_p.CY; PAC.Z = PantGame.Trn_p.CZ;
										PantGame.Space.Ships[i].Modules[j].HiperRadius(0,PAC,0);
										PantGame.LightApp(PAC,PantGame.Space.Ships[i].Modules[j],0);
										// Cloud colour CC mixes the fog colour with PAC.Color,
										// weighted by the base fog strength.
										Color CC = new ColorOp().SumColF(FogCol.ToArgb(),PAC.Color,Inter2);
										float SGh;
										// Below the aura the depth is clamped to one
										// LayerThickness. It is then mapped to 1 at the aura's
										// lower edge and 0 one layer (or one aura) further down,
										// and cut at 0.
										if (Difup < (CAu)*-1)
										{
											if (Difup < (CAu)*-1-LayerThickness)
											{
												// Clamp example: with CAu 20000 and LayerThickness
												// 10000, a Difup of -40000 becomes -30000.
												Difup = CAu*-1-LayerThickness;
											}

											if (LayerThickness < CAu)
											{
												// Example: CAu 20000, LayerThickness 10000, Difup
												// -25000 gives 1 + (-25000 + 20000)/10000 = 0.5.
												Difup = (1+(Difup+CAu)/LayerThickness);
											}
											else
											{
												// When the layer is at least as thick as the aura,
												// depth is measured in aura units, but only if
												// UnderCloudSpace is set; otherwise it is treated as
												// fully inside. With CAu 20000 and LayerThickness
												// 30000, Difup -30000 gives 1 + (-10000/20000) =
												// 0.5.
												if (PantGame.Space.Ships[i].Modules[j].Atmos.UnderCloudSpace)
												{
													Difup = (1+(Difup+CAu)/CAu);
												}
												else {Difup = 1;}
											}

											// Values below 0 are cut to 0. Example: -50000 with
											// CAu 20000 gives 1 - 1.5 = -0.5, which becomes 0.
											if (Difup < 0) {	Difup = 0; }
											// Blend of cloud density and base fog, then
											// square-rooted. IntAt 1, CView 1, Difup 0.5 and
											// Inter2 0.6 give sqrt(0.5 + 0.3) ≈ 0.894.
											SGh = (float) Math.Sqrt(PantGame.Space.Ships[i].Modules[j].Atmos.IntAt*Difup*CView + 
												Inter2*(1-Difup)*CView);
											// The fog colour moves toward CC with weight 1 - SGh.
											FogCol = new ColorOp().SumColF(FogCol.ToArgb(),CC.ToArgb(),1-SGh); 
											VN = PantGame.Space.Ships[i].Modules[j].Atmos.ViewRange * (float) Math.Pow((1-Difup),1);
											PantGame.Space.Ships[i].Modules[j].UnderCloud = true;
										} else
										{
											// Inside the aura, Difup is mapped to 0..1 with a
											// square root. -5000 with CAu 20000 gives sqrt(0.25) =
											// 0.5, and the aura's lower edge (-CAu) gives 1.
											Difup = (float) Math.Sqrt((double) (-Difup/CAu));
											// Same blend as the deep branch but without the square
											// root.
											SGh = PantGame.Space.Ships[i].Modules[j].Atmos.IntAt*Difup*CView + 
												Inter2*(1-Difup)*CView;
											FogCol = new ColorOp().SumColF(FogCol.ToArgb(),CC.ToArgb(),1-SGh);  
											VN = PantGame.Space.Ships[i].Modules[j].Atmos.ViewRange * (float) Math.Pow((1-Difup),1);
										}

										// Fog strength keeps the larger of the base value and the
										// cloud value.
										if (SGh > Inter2) {Inter2 = SGh;}
									}
								}
							}
						}
					}
				}
			}

			if (Inter2 > 1) {Inter2 = 1;}
			if (Inter2 < 0) {Inter2 = 0;}

			float Intensity = 1;
			// Skipped when VN is 0, which avoids dividing by zero and leaves Intensity at 1.
			if (VN > 0)
			{
				// Ratio of three times AtmRange to ViewRange, clamped to 0..1. AtmRange 120000
				// with ViewRange 200000 gives 1.8, clamped to 1; 8000 with 1000000 gives 0.024,
				// thinning the fog to 2.4%.
				Intensity = PVN*3/VN;
				if (Intensity > 1) {Intensity = 1;}
				if (Intensity < 0) {Intensity = 0;}
				Inter2 *= Intensity;
			}

			// Entering or leaving an atmosphere forces the two-tick rebuild through ActualizeVal.
			if (LastFog != UFC)
			{
				PantGame.Space.ActualizeVal = -1;
				LastFog = UFC;
			}

			// Outside every atmosphere, DN becomes NaN before being passed to CarregarUnits and
			// Representar.
			if (!UFC) {DN = Double.NaN;}

			// NaN can arise from 0/0 in 1 - DE/DC or from the square root of a negative sum, and
			// it would survive the clamps above.
			if (double.IsNaN(Inter2)) {Inter2 = 0;}

			// Sky colour is the fog colour scaled by fog strength, fully opaque. FogCol
			// (160,180,255) with Inter2 0.5 gives (80,90,127), since the int cast truncates 127.5.
			SkyCol = Color.FromArgb(255,(int) (FogCol.R*Inter2),(int) (FogCol.G*Inter2),(int) (FogCol.B*Inter2));
			// Hands the chosen atmosphere, both colours as ARGB ints, the cloud flag, visibility,
			// fog strength, DN and VM to the renderer. BackCol and Representar follow, so drawing
			// uses this tick's values.
			PantGame.CarregarUnits(UFC,SDE,MDE,FogCol.ToArgb(),SkyCol.ToArgb(),Cloudy,VN,Inter2,(float) DN,(float) VM);
			PantGame.D3DFunctions.BackCol = SkyCol;
			PantGame.Representar(this, PantGame.Space.Ships[0],DN,UFC);	
		}

		/// <summary>
		/// Character keys: '*' and '/' change detail, '5' stops Ships[0], '7' and '9' change its
		/// Gz.
		/// </summary>
		private void Form1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Raises detail by 10 with no upper bound. The -1 forces the refresh that copies
			// GlobalDef into rh.
			if (e.KeyChar == '*')
			{
				GlobalDef += 10;
				PantGame.Space.ActualizeVal = -1;
				
			}

			if (e.KeyChar == '/')
			{
				// Lowers detail by 10 only while it is above 71. From 131, six presses reach 71,
				// and further presses leave it there.
				if (GlobalDef > 71)
				{GlobalDef -= 10;}
				PantGame.Space.ActualizeVal = -1;
				
			}

			// Zeroes both velocity sets of Ships[0] and forces a refresh.
			if (e.KeyChar == '5')
			{
				PantGame.Space.Ships[0].VX = 0;
				PantGame.Space.Ships[0].VY = 0;
				PantGame.Space.Ships[0].VZ = 0;
				PantGame.Space.Ships[0].RealVx = 0;
				PantGame.Space.Ships[0].RealVy = 0;
				PantGame.Space.Ships[0].RealVz = 0;
				PantGame.Space.ActualizeVal = -1;
			}

			if (e.KeyChar == '7')
			{
				// Each press moves Gz by ten MGz steps; with MGz 0.015 that is 0.15. '9' subtracts
				// the same amount.
				PantGame.Space.Ships[0].Gz += PantGame.Space.Ships[0].MGz*10;
			}

			if (e.KeyChar == '9')
			{
				PantGame.Space.Ships[0].Gz -= PantGame.Space.Ships[0].MGz*10;
			}

		}

		#region Código generado por el Diseñador de Windows Forms
		/// <summary>
		/// Método necesario para admitir el Diseñador. No se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 1;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(994, 972);
			this.Name = "Form1";
			this.Text = "Form1";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.Form1_Load);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Form1_KeyPress);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Adds one star at (1, -1, 1), next to the origin, and a light bound to it. The light has
		/// intensity 30000000000, so by the tick's reach rule it lists modules closer than 3e13.
		/// </summary>
		public void sun(Form1 frm)
		{
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos.Exist = true;
			Atmos.AtmRange = 2000000000;
			Atmos.AtmColor = Color.FromArgb(255,255,215);
			Atmos.ViewRange = 100000;
			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.Rel1 = 3000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(255,255,215);
			Superficie.ColM = Color.FromArgb(255,255,215);
			Superficie.ColL = Color.FromArgb(255,255,215);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			// The three equal size values after 2 make the star round. The surface colours are all
			// the same, so relief does not change its colour.
			PantGame.Space.GenerateInertStar(1,-1,1,false,1.98E+30,41,2,695500000,695500000,695500000,Atmos,Superficie,Anelli);

			// The light is tied to S_Count-1, the star just added, and uses a warm colour.
			PantGame.GenerateLight(0, 0, 0,30000000000, 235,235,205,PantGame.Space.S_Count-1,-1);
		}

		/// <summary>
		/// Two stars, each followed by its own bound light. The first is near the origin; the
		/// second is at (-96955000000, 1, -96955000000) with a bluish atmosphere and light.
		/// </summary>
		public void sun_BN(Form1 frm)
		{
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos.Exist = true;
			Atmos.AtmRange = 2000000000;
			Atmos.AtmColor = Color.FromArgb(255,145,15);
			Atmos.ViewRange = 100000;
			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.Rel1 = 3000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(255,255,215);
			Superficie.ColM = Color.FromArgb(255,255,215);
			Superficie.ColL = Color.FromArgb(255,255,215);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			// The first star's three size values are a tenth of those used in sun.
			PantGame.Space.GenerateInertStar(0,1,1,false,1.98E+30,41,2,69550000,69550000,69550000,Atmos,Superficie,Anelli);

			PantGame.GenerateLight(0, 0, 0,20000000000, 255,145,15,PantGame.Space.S_Count-1,-1);

			Anelli = new Rings();

			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Superficie = new SurfaceFeatures();
			Atmos.Exist = true;
			Atmos.AtmRange = 2000000000;
			Atmos.AtmColor = Color.FromArgb(155,195,255);
			Atmos.ViewRange = 100000;
			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.Rel1 = 3000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(255,255,215);
			Superficie.ColM = Color.FromArgb(255,255,215);
			Superficie.ColL = Color.FromArgb(255,255,215);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			// Second star placed far off on X and Z; the light after it binds to this star because
			// S_Count-1 now points at it.
			PantGame.Space.GenerateInertStar(-96955000000,1,-96955000000,false,1.98E+30,41,2,695500000,695500000,695500000,Atmos,Superficie,Anelli);

			PantGame.GenerateLight(0, 0, 0,20000000000, 155,195,255,PantGame.Space.S_Count-1,-1);
		}

		/// <summary>
		/// Three stars, each followed by its own bound light. The last light uses a different
		/// colour and intensity 25000000000.
		/// </summary>
		public void sun_TR(Form1 frm)
		{
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos.Exist = true;
			Atmos.AtmRange = 2000000000;
			Atmos.AtmColor = Color.FromArgb(255,145,15);
			Atmos.ViewRange = 100000;
			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.Rel1 = 3000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(255,255,215);
			Superficie.ColM = Color.FromArgb(255,255,215);
			Superficie.ColL = Color.FromArgb(255,255,215);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			PantGame.Space.GenerateInertStar(0,1,1,false,1.98E+30,41,2,69550000,69550000,69550000,Atmos,Superficie,Anelli);

			PantGame.GenerateLight(0, 0, 0,20000000000, 255,145,15,PantGame.Space.S_Count-1,-1);

			Anelli = new Rings();

			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Superficie = new SurfaceFeatures();
			Atmos.Exist = true;
			Atmos.AtmRange = 2000000000;
			Atmos.AtmColor = Color.FromArgb(155,195,255);
			Atmos.ViewRange = 100000;
			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.Rel1 = 3000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(255,255,215);
			Superficie.ColM = Color.FromArgb(255,255,215);
			Superficie.ColL = Color.FromArgb(255,255,215);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			// The second star is moved further along -X than in sun_BN.
			PantGame.Space.GenerateInertStar(-196955000000,1,-96955000000,false,1.98E+30,41,2,695500000,695500000,695500000,Atmos,Superficie,Anelli);

			PantGame.GenerateLight(0, 0, 0,20000000000, 155,195,255,PantGame.Space.S_Count-1,-1);

			Anelli = new Rings();

			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Superficie = new SurfaceFeatures();
			Atmos.Exist = true;
			Atmos.AtmRange = 2000000000;
			Atmos.AtmColor = Color.FromArgb(155,195,255);
			Atmos.ViewRange = 100000;
			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.Rel1 = 3000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(255,255,215);
			Superficie.ColM = Color.FromArgb(255,255,215);
			Superficie.ColL = Color.FromArgb(255,255,215);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			// The third star sits far out on -Y and -Z.
			PantGame.Space.GenerateInertStar(1,-176955000000,-96955000000,false,1.98E+30,41,2,695500000,695500000,695500000,Atmos,Superficie,Anelli);

			PantGame.GenerateLight(0, 0, 0,25000000000, 175,215,125,PantGame.Space.S_Count-1,-1);
		}

		/// <summary>
		/// One star on a circle of radius 149598870000 at angle val·pi with Z negated, with CounSum
		/// 50000 on its first module and a very strong light of its own.
		/// </summary>
		public void TestStar(Form1 frm, float val)
		{
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos.Exist = true;
			Atmos.AtmRange = 2000000;
			Atmos.AtmColor = Color.FromArgb(255,50,10);
			Atmos.ViewRange = 10000;
			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.Rel1 = 10000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(255,255,215);
			Superficie.ColM = Color.FromArgb(255,255,215);
			Superficie.ColL = Color.FromArgb(255,50,10);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			// Example: val 0.5 gives cos 0 and sin 1, so X ≈ 0 and Z = -149598870000.
			PantGame.Space.GenerateInertStar(149598870000 * Math.Cos((float) val*Math.PI),0,-149598870000 * Math.Sin((float) val*Math.PI),
				false,6E+24,21,2,637000,637000,637000,Atmos,Superficie,Anelli);

			// Module 0 of the star just added gets CounSum 50000 before its light is made.
			PantGame.Space.Ships[PantGame.Space.S_Count-1].Modules[0].CounSum = 50000;

			// Intensity 150000000000000 gives this light a reach of 1.5e17 under the tick's reach
			// rule.
			PantGame.GenerateLight(0, 0, 0,150000000000000, 255,50,10,PantGame.Space.S_Count-1,-1);
		}

		/// <summary>
		/// Heavily cratered body with a thin, far-seeing atmosphere, placed at angle val·pi on a
		/// circle of radius 57909000000.
		/// </summary>
		public void mercury(Form1 frm, float val)
		{
			// Random() is created without a seed, so crater placement is not fixed between runs.
			Random rndm = new Random();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Rings Anell = new Rings();
			Atmos.Exist = true;
			Atmos.AtmRange = 8000;
			Atmos.AtmColor = Color.FromArgb(150,150,250);
			Atmos.ViewRange = 1000000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 2100; i++)
			{
				// A difference of two uniform values lies in (-1, 1) and clusters around 0 (a
				// triangular spread), so more craters fall near the middle of the range.
				float PX = (float) (rndm.NextDouble() - rndm.NextDouble()), PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				// Large craters: GR from 0.01 to 0.06, fourth argument from 1000 to 2500. The
				// later batches use smaller GR ranges.
				float GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1500));
			}

			for (int i = 0; i < 4500; i++)
			{
				float PX = (float) (rndm.NextDouble() - rndm.NextDouble()), PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				float GR = (float) 0.005 + (float) (rndm.NextDouble() * 0.015);
				Superficie.GenerateCrater(PX,PY,GR,2000+ (float) (rndm.NextDouble()*1200));
			}

			for (int i = 0; i < 5000; i++)
			{
				float PX = (float) (rndm.NextDouble() - rndm.NextDouble()), PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				float GR = (float) 0.001 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1000));
			}

			// InsertCraters comes after all GenerateCrater calls, and the remaining surface fields
			// are set after it.
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 4000;
			Superficie.Rel2 = 7000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(210,230,250);
			Superficie.ColM = Color.FromArgb(210,208,203);
			Superficie.ColL = Color.FromArgb(185,180,170);
			Superficie.ColV1 = Color.FromArgb(90,90,90);
			Superficie.ColV2 = Color.FromArgb(130,130,130);
			Superficie.ColV3 = Color.FromArgb(140,140,140);

			// GlobalDef is read now, so this body keeps whatever detail value held at creation.
			PantGame.Space.GenerateInertPlanet(57909000000*Math.Cos((float) val*Math.PI),1,57909000000*Math.Sin((float) val*Math.PI),false,3.3022E+23,GlobalDef,2,2439000,2439001,2439000,Atmos,Superficie,Anell);
		}

		/// <summary>
		/// Cloud-covered body: atmosphere with clouds, aura 20000, cloud top at 290000,
		/// UnderCloudSpace on, plus a flat surface without craters.
		/// </summary>
		public void venus(Form1 frm, float val)
		{
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Anelli = new Rings();

			Atmos.Exist = true;
			Atmos.AtmRange = 310000;
			Atmos.AtmColor = Color.FromArgb(150,160,140);
			Atmos.ViewRange = 30000;
			Atmos.CloudView = 1;
			Atmos.IntAt = 1;
			Atmos.Cloudy = true;
			// With UnderCloudSpace on, the tick's deep-cloud branch measures depth in aura units
			// when the layer is at least as thick as the aura.
			Atmos.UnderCloudSpace = true;
			Atmos.CloudStrings = true;
			// CloudAura is the band the tick's aura branch maps to 0..1 with a square root.
			Atmos.CloudAura = 20000;
			Atmos.AltCloud = 290000;
			Atmos.InitialCloud = 5000;
			Atmos.RelCloud = 5000;
			Atmos.RelCloud1 = 15000;
			Atmos.DenCloud = 7;
			Atmos.FacCloud = 0.3f;
			Atmos.HorFacY = 2.5f;
			Atmos.HorFacX = 0.55f;
			Atmos.HorFacZ = 0.55f;
			Atmos.ColL = Color.FromArgb(60,70,30);
			Atmos.ColV1 = Color.FromArgb(110,120,90);
			Atmos.ColV2 = Color.FromArgb(135,140,110);
			Atmos.ColV3 = Color.FromArgb(150,160,135);

			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.Rel1 = 10000;
			Superficie.SeaLev = -250;
			Superficie.ColS = Color.FromArgb(130,110,20);
			Superficie.ColM = Color.FromArgb(200,190,50);
			Superficie.ColL = Color.FromArgb(150,130,50);
			Superficie.ColV1 = Color.FromArgb(150,130,50);
			Superficie.ColV2 = Color.FromArgb(150,130,50);
			Superficie.ColV3 = Color.FromArgb(150,130,50);

			PantGame.Space.GenerateInertPlanet(108200000000*Math.Cos((float) val*Math.PI),1,108200000000*Math.Sin((float) val*Math.PI),false,4.868E+24,GlobalDef,2,6040000,6040000,6040000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Sea-covered body with a light-blue atmosphere and a small crater set, placed with Z
		/// negated on its circle.
		/// </summary>
		public void earth(Form1 frm, float val)
		{
			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.DenCloud = 3;
			Atmos.FacCloud = 0.3f;
			Atmos.HorFacY = 2.5f;
			Atmos.HorFacX = 0.7f;
			Atmos.HorFacZ = 0.7f;
			Atmos.ColC = Color.FromArgb(255,255,255);
			Atmos.ColL = Color.FromArgb(255,255,255);
			Atmos.ColV1 = Color.FromArgb(110,120,90);
			Atmos.ColV2 = Color.FromArgb(135,140,110);
			Atmos.ColV3 = Color.FromArgb(150,160,135);
			Atmos.AtmRange = 120000;
			Atmos.AtmColor = Color.FromArgb(160,180,255);
			Atmos.ViewRange = 200000;
			Superficie = new SurfaceFeatures();
			Superficie.sea = true;
			Superficie.Rel1 = 8000;
			Superficie.Rel2 = 5000;
			Superficie.coast = true;
			// 300 small craters: GR from 0.001 to 0.002, fourth argument from 2000 to 3200.
			for (int i = 0; i < 300; i++)
			{
				float PX = (float) (rndm.NextDouble() - rndm.NextDouble()), PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				float GR = (float) 0.001 + (float) (rndm.NextDouble() * 0.001);
				Superficie.GenerateCrater(PX,PY,GR,2000+ (float) (rndm.NextDouble()*1200));
			}
			Superficie.InsertCraters();
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(10,40,90);
			Superficie.ColM = Color.FromArgb(250,230,250);
			Superficie.ColL = Color.FromArgb(140,135,70);
			Superficie.ColV1 = Color.FromArgb(30,35,10);
			Superficie.ColV2 = Color.FromArgb(10,30,10);
			Superficie.ColV3 = Color.FromArgb(152,135,115);
			Superficie.spec = 2;

			// Z is negated here, unlike mercury and venus; y is 0 instead of 1.
			PantGame.Space.GenerateInertPlanet(149597870000 * Math.Cos((float) val*Math.PI),0,-149597870000 * Math.Sin((float) val*Math.PI),false,6E+24,GlobalDef,2,6370000,6370000,6370000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Cratered body placed at earth's position formula with 362570000 added to Z. It is built
		/// in three batches of 1100, 2500 and 7000 craters.
		/// </summary>
		public void moon(Form1 frm, float val)
		{
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 8000;
			Atmos.AtmColor = Color.FromArgb(150,150,250);
			Atmos.ViewRange = 1000000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 1100; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1500));
			}

			for (int i = 0; i < 2500; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.005 + (float) (rndm.NextDouble() * 0.015);
				Superficie.GenerateCrater(PX,PY,GR,2000+ (float) (rndm.NextDouble()*1200));
			}

			for (int i = 0; i < 7000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.001 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1000));
			}

			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 4000;
			Superficie.Rel2 = 8000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(50,50,50);
			Superficie.ColM = Color.FromArgb(200,200,200);
			Superficie.ColL = Color.FromArgb(70,70,70);
			Superficie.ColV1 = Color.FromArgb(90,90,90);
			Superficie.ColV2 = Color.FromArgb(130,130,130);
			Superficie.ColV3 = Color.FromArgb(130,130,130);

			Anelli = new Rings();

			PantGame.Space.GenerateInertPlanet(149597870000 * Math.Cos((float) val*Math.PI),0,-149597870000 * Math.Sin((float) val*Math.PI)+362570000,false,
				7.3477E+22,GlobalDef,2,1737000,1737000,1737000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Same placement and crater batches as moon, but with different atmosphere range and
		/// colour and higher relief values.
		/// </summary>
		public void moon_NR(Form1 frm, float val)
		{
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 4300;
			Atmos.AtmColor = Color.FromArgb(135,220,250);
			Atmos.ViewRange = 5000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 1100; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1500));
			}

			for (int i = 0; i < 2500; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.005 + (float) (rndm.NextDouble() * 0.015);
				Superficie.GenerateCrater(PX,PY,GR,2000+ (float) (rndm.NextDouble()*1200));
			}

			for (int i = 0; i < 7000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.001 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1000));
			}

			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 10000;
			Superficie.Rel2 = 9000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(50,50,50);
			Superficie.ColM = Color.FromArgb(200,200,200);
			Superficie.ColL = Color.FromArgb(70,70,70);
			Superficie.ColV1 = Color.FromArgb(90,90,90);
			Superficie.ColV2 = Color.FromArgb(130,130,130);
			Superficie.ColV3 = Color.FromArgb(130,130,130);

			Anelli = new Rings();

			PantGame.Space.GenerateInertPlanet(149597870000 * Math.Cos((float) val*Math.PI),0,-149597870000 * Math.Sin((float) val*Math.PI)+362570000,false,
				7.3477E+22,GlobalDef,2,1737000,1737000,1737000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Body with one volcano, four crater batches and canyons, placed with sin for X and cos
		/// for Z, the swap of the other methods.
		/// </summary>
		public void mars(Form1 frm, float val)
		{
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 50000;
			Atmos.AtmColor = Color.FromArgb(255,150,140);
			Atmos.ViewRange = 150000;
			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.Rel1 = 8000;
			Superficie.Rel2 = 18000;
			// This loop runs once, adding a single volcano with GR from 0.01 to 0.02.
			for (int i = 0; i < 1; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.01);
				Superficie.GenerateVolcano(PX,PY,GR,9000+ (float) (rndm.NextDouble()*1200));
			}
			for (int i = 0; i < 50; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.005 + (float) (rndm.NextDouble() * 0.015);
				Superficie.GenerateCrater(PX,PY,GR,2000+ (float) (rndm.NextDouble()*1200));
			}

			for (int i = 0; i < 50; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.0025 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,2000+ (float) (rndm.NextDouble()*1000));
			}

			for (int i = 0; i < 200; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.001 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1000));
			}

			for (int i = 0; i < 2000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.0005 + (float) (rndm.NextDouble() * 0.0015);
				Superficie.GenerateCrater(PX,PY,GR,200+ (float) (rndm.NextDouble()*200));
			}
			
			// The volcano and craters are inserted together. Canyon settings and the lowered
			// InitialHeight are set after.
			Superficie.InsertCraters();
			Superficie.InitialHeight = -1000;
			Superficie.canyons = true;
			Superficie.RelCan = 24000;
			Superficie.DenCan = 3f;
			Superficie.FacCan = 0.45f;
			Superficie.SeaLev = -4000;
			Superficie.ColS = Color.FromArgb(97,97,77);
			Superficie.ColM = Color.FromArgb(210,190,190);
			Superficie.ColL = Color.FromArgb(190,130,50);
			Superficie.ColV1 = Color.FromArgb(190,130,50);
			Superficie.ColV2 = Color.FromArgb(190,130,50);
			Superficie.ColV3 = Color.FromArgb(190,130,50);

			PantGame.Space.GenerateInertPlanet(222000000000 * Math.Sin((float) val*Math.PI),1,222000000000 * Math.Cos((float) val*Math.PI),false,
				6.4169E+23,GlobalDef,2,3376000,3376000,3376000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Cloud-covered body whose three size values exclude the atmosphere thickness.
		/// </summary>
		public void jupiter(Form1 frm, float val)
		{ 
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 700000;
			Atmos.AtmColor = Color.FromArgb(150,105,115);
			Atmos.ViewRange = 150000;
			Atmos.IntAt = 1;
			Atmos.CloudView = 1;
			Atmos.Cloudy = true;
			Atmos.CloudStrings = true;
			Atmos.CloudAura = 20000;
			Atmos.AltCloud = 600000;
			Atmos.InitialCloud = -5000;
			Atmos.RelCloud = 10000;
			Atmos.RelCloud1 = 20000;
			Atmos.DenCloud = 7;
			Atmos.FacCloud = 0.3f;
			Atmos.HorFacY = 2f;
			Atmos.HorFacX = 0.25f;
			Atmos.HorFacZ = 0.25f;
			Atmos.ColL = Color.FromArgb(210,125,120);
			Atmos.ColV3 = Color.FromArgb(190,110,150);
			Atmos.ColV2 = Color.FromArgb(160,90,120);
			Atmos.ColV1 = Color.FromArgb(195,95,100);
			Anelli = new Rings();

			Superficie = new SurfaceFeatures();
			Superficie.sea = false;
			Superficie.coast = true;
			Superficie.Rel1 = 1500;
			Superficie.Rel2 = 1500;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(180,125,90);
			Superficie.ColM = Color.FromArgb(180,125,90);
			Superficie.ColL = Color.FromArgb(180,125,90);
			Superficie.ColV1 = Color.FromArgb(180,125,90);
			Superficie.ColV2 = Color.FromArgb(180,125,90);
			Superficie.ColV3 = Color.FromArgb(180,125,90);

			// Sizes are reduced by AtmRange: 71492000 - 700000 = 70792000, and the middle value
			// 66854000 - 700000 = 66154000.
			PantGame.Space.GenerateInertPlanet(780573600000 * Math.Cos((float) val*Math.PI),1,780573600000 * Math.Sin((float) val*Math.PI),false,
				1.8986E+27,GlobalDef,2,71492000-Atmos.AtmRange,66854000-Atmos.AtmRange,71492000-Atmos.AtmRange,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Volcanic moon: 200 larger and 3000 smaller volcanoes, with canyons. It is placed on a
		/// circle of 421700000 around jupiter's point.
		/// </summary>
		public void io(Form1 frm, float val,float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 25000;
			Atmos.AtmColor = Color.FromArgb(250,250,150);
			Atmos.ViewRange = 500000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 200; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.02);
				Superficie.GenerateVolcano(PX,PY,GR,4500+ (float) (rndm.NextDouble()*2500));
			}
			for (int i = 0; i < 3000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.005 + (float) (rndm.NextDouble() * 0.003);
				Superficie.GenerateVolcano(PX,PY,GR,4500+ (float) (rndm.NextDouble()*3000));
			}
			// InsertCraters also follows volcano-only generation.
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 5000;
			Superficie.Rel2 = 5000;
			Superficie.InitialHeight = 1700;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.canyons = true;
			Superficie.RelCan = 7000;
			Superficie.DenCan = 5f;
			Superficie.FacCan = 0.4f;
			// SeaLev is assigned twice in this method; this later value, -4000, is the one that
			// stays.
			Superficie.SeaLev = -4000;
			Superficie.ColL = Color.FromArgb(250,245,255);
			Superficie.ColM = Color.FromArgb(190,135,50);
			Superficie.ColS = Color.FromArgb(252,175,110);
			Superficie.ColV1 = Color.FromArgb(230,205,140);
			Superficie.ColV2 = Color.FromArgb(195,155,100);
			Superficie.ColV3 = Color.FromArgb(210,155,80);
			Superficie.spec = 1.2f;
			Superficie.spec0 = 1.3f;
			Superficie.spec1 = 1.25f;
			Superficie.spec2 = 1.3f;
			Superficie.spec3 = 1.2f;
			Superficie.spec4 = 1.35f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(780573600000 * Math.Cos((float) val*Math.PI) + 421700000 * Math.Cos((float) val1*Math.PI),1,780573600000 * Math.Sin((float) val*Math.PI) + 421700000 * Math.Sin((float) val1*Math.PI),false,
				8.9319E+22,GlobalDef,2,1821000,1821000,1821000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Moon with 10000 uniform craters and a sunken SeaLev of -2000, on a circle of 1070400000
		/// around jupiter's point.
		/// </summary>
		public void ganymede(Form1 frm, float val,float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 25000;
			Atmos.AtmColor = Color.FromArgb(250,250,150);
			Atmos.ViewRange = 500000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 10000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.002 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,5000+ (float) (rndm.NextDouble()*1000));
			}
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 4000;
			Superficie.Rel2 = 7000;
			Superficie.coast = false;
			Superficie.SeaLev = -2000;
			Superficie.ColS = Color.FromArgb(255,255,255);
			Superficie.ColM = Color.FromArgb(127,132,125);
			Superficie.ColL = Color.FromArgb(157,162,165);
			Superficie.ColV1 = Color.FromArgb(115,115,118);
			Superficie.ColV2 = Color.FromArgb(207,205,212);
			Superficie.ColV3 = Color.FromArgb(255,255,255);
			Superficie.spec = 0.90f;
			Superficie.spec0 = 0.90f;
			Superficie.spec1 = 1f;
			Superficie.spec2 = 1f;
			Superficie.spec3 = 1f;
			Superficie.spec4 = 0.9f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(780573600000 * Math.Cos((float) val*Math.PI) + 1070400000 * Math.Cos((float) val1*Math.PI),1,780573600000 * Math.Sin((float) val*Math.PI) + 1070400000 * Math.Sin((float) val1*Math.PI),false,
				1.4819E+23,GlobalDef,2,2634000,2634000,2634000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Icy moon with geiser fields in its atmosphere, canyons and 500 wide craters, on a circle
		/// of 670900000.
		/// </summary>
		public void europe(Form1 frm, float val, float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 1000;
			Atmos.AtmColor = Color.FromArgb(150,220,250);
			Atmos.ViewRange = 400000;
			Atmos.Geiser = true;
			Atmos.RelGeis = 300000;
			Atmos.DenGeis = 6;
			Atmos.FacGeis = 0.5f;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 500; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.025 + (float) (rndm.NextDouble() * 0.025);
				Superficie.GenerateCrater(PX,PY,GR,500+ (float) (rndm.NextDouble()*1000));
			}
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 2000;
			Superficie.Rel2 = 1000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.canyons = true;
			Superficie.RelCan = 15000;
			Superficie.DenCan = 5f;
			Superficie.FacCan = 0.47f;
			Superficie.InitialHeight = 500;
			Superficie.ColS = Color.FromArgb(255,155,105);
			Superficie.ColM = Color.FromArgb(255,255,255);
			Superficie.ColL = Color.FromArgb(255,205,155);
			Superficie.ColV1 = Color.FromArgb(255,235,205);
			Superficie.ColV2 = Color.FromArgb(255,235,225);
			Superficie.ColV3 = Color.FromArgb(255,255,255);
			Superficie.spec = 1.03f;
			Superficie.spec0 = 1.01f;
			Superficie.spec1 = 1.02f;
			Superficie.spec2 = 1.03f;
			Superficie.spec3 = 1.04f;
			Superficie.spec4 = 1.05f;
			Anelli = new Rings();
			// Passes 1.9f where most bodies pass 2.
			PantGame.Space.GenerateInertPlanet(780573600000 * Math.Cos((float) val*Math.PI) + 670900000 * Math.Cos((float) val1*Math.PI),1,780573600000 * Math.Sin((float) val*Math.PI) + 670900000 * Math.Sin((float) val1*Math.PI),false,
				1.0805E+20,GlobalDef,1.9f,1569000,1569000,1569000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Like europe but with Atmos.Exist false, so the fog search in timer1_Tick never chooses
		/// it. It has 7000 craters, denser canyons and a circle of 1882700000.
		/// </summary>
		public void callisto(Form1 frm, float val, float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Atmos.Exist = false;
			Atmos.AtmRange = 1000;
			Atmos.AtmColor = Color.FromArgb(150,220,250);
			Atmos.ViewRange = 400000;
			Atmos.Geiser = true;
			Atmos.RelGeis = 300000;
			Atmos.DenGeis = 6;
			Atmos.FacGeis = 0.5f;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 7000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.03);
				Superficie.GenerateCrater(PX,PY,GR,3000+ (float) (rndm.NextDouble()*1000));
			}
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 5000;
			Superficie.Rel2 = 3000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.canyons = true;
			Superficie.RelCan = 4000;
			Superficie.DenCan = 9f;
			Superficie.FacCan = 0.45f;
			Superficie.InitialHeight = 1700;
			Superficie.ColS = Color.FromArgb(255,255,255);
			Superficie.ColM = Color.FromArgb(89,82,81);
			Superficie.ColL = Color.FromArgb(85,95,92);
			Superficie.ColV1 = Color.FromArgb(82,75,75);
			Superficie.ColV2 = Color.FromArgb(83,73,71);
			Superficie.ColV3 = Color.FromArgb(75,79,76);
			Superficie.spec = 1.01f;
			Superficie.spec0 = 1.01f;
			Superficie.spec1 = 1.02f;
			Superficie.spec2 = 1.1f;
			Superficie.spec3 = 1.12f;
			Superficie.spec4 = 1.1f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(780573600000 * Math.Cos((float) val*Math.PI) + 1882700000 * Math.Cos((float) val1*Math.PI),1,780573600000 * Math.Sin((float) val*Math.PI) + 1882700000 * Math.Sin((float) val1*Math.PI),false,
				1.0755E+23,GlobalDef,1.9f,2413200,2411300,2412100,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Cloud-covered, ringed body whose three size values exclude the atmosphere thickness.
		/// </summary>
		public void saturn(Form1 frm, float val)
		{ 
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 785000;
			Atmos.AtmColor = Color.FromArgb(170,170,160);
			Atmos.ViewRange = 200000;
			Atmos.IntAt = 1;
			Atmos.CloudView = 1;
			Atmos.Cloudy = true;
			Atmos.CloudStrings = true;
			Atmos.CloudAura = 10000;
			Atmos.AltCloud = 610000;
			Atmos.InitialCloud = 0;
			Atmos.RelCloud = 15000;
			Atmos.RelCloud1 = 5000;
			Atmos.DenCloud = 4;
			Atmos.FacCloud = 0.35f;
			Atmos.HorFacY = 3f;
			Atmos.HorFacX = 0.15f;
			Atmos.HorFacZ = 0.15f;
			Atmos.ColL = Color.FromArgb(170,170,160);
			Atmos.ColV1 = Color.FromArgb(177,185,160);
			Atmos.ColV2 = Color.FromArgb(189,189,160);
			Atmos.ColV3 = Color.FromArgb(172,175,165);
			Anelli = new Rings();

			// Ring bands are added one GenerateColor call at a time. The first FromArgb argument
			// is alpha, and the alpha-0 entries are fully transparent colours.
			Anelli.Exist = true;
			Anelli.Layers = 50;
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(20,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(40,110,100,100));
			Anelli.GenerateColor(Color.FromArgb(50,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(70,100,100,110));
			Anelli.GenerateColor(Color.FromArgb(90,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(100,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(110,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(120,120,120,120));
			Anelli.GenerateColor(Color.FromArgb(120,120,110,110));
			Anelli.GenerateColor(Color.FromArgb(120,110,110,120));
			Anelli.GenerateColor(Color.FromArgb(130,100,100,110));
			Anelli.GenerateColor(Color.FromArgb(140,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(150,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(120,110,120,120));
			Anelli.GenerateColor(Color.FromArgb(100,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(110,110,120,120));
			Anelli.GenerateColor(Color.FromArgb(130,110,100,100));
			Anelli.GenerateColor(Color.FromArgb(140,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(70,100,100,110));
			Anelli.GenerateColor(Color.FromArgb(80,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(60,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(20,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(50,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(30,100,110,110));
			Anelli.GenerateColor(Color.FromArgb(20,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(20,100,100,110));
			Anelli.GenerateColor(Color.FromArgb(10,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(10,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(20,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(50,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(50,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(20,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(30,100,110,110));
			Anelli.GenerateColor(Color.FromArgb(20,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(20,100,100,110));
			Anelli.GenerateColor(Color.FromArgb(10,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(10,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			// The rings span RingRange1 to RingRange2, from 74450000 to 147450000.
			Anelli.RingRange1 = 74450000;
			Anelli.RingRange2 = 147450000;

			Superficie = new SurfaceFeatures();
			Superficie.sea = true;
			Superficie.Rel1 = 7000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(170,170,160);
			Superficie.ColM = Color.FromArgb(170,170,160);
			Superficie.ColL = Color.FromArgb(170,170,160);
			Superficie.ColV1 = Color.FromArgb(170,170,160);
			Superficie.ColV2 = Color.FromArgb(170,170,160);
			Superficie.ColV3 = Color.FromArgb(170,170,160);

			// Sizes become 59665000, 53665000 and 59665000 after subtracting AtmRange 785000.
			PantGame.Space.GenerateInertPlanet(1433449370000 * Math.Cos((float) val*Math.PI),1,1433449370000 * Math.Sin((float) val*Math.PI),false,
				5.6846E+26,GlobalDef,2,60450000-Atmos.AtmRange,54450000-Atmos.AtmRange,60450000-Atmos.AtmRange,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Moon with a thick orange atmosphere (AtmRange 775000) and a sea surface, on a circle of
		/// 1186680000 around saturn's point.
		/// </summary>
		public void titan(Form1 frm, float val,float val1)
		{ 
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 775000;
			Atmos.AtmColor = Color.FromArgb(250,130,10);
			Atmos.ViewRange = 250000;

			Superficie = new SurfaceFeatures();
			Superficie.sea = true;
			Superficie.Rel1 = 7000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(100,90,50);
			Superficie.ColM = Color.FromArgb(200,170,90);
			Superficie.ColL = Color.FromArgb(190,130,50);
			Superficie.ColV1 = Color.FromArgb(190,130,50);
			Superficie.ColV2 = Color.FromArgb(190,130,50);
			Superficie.ColV3 = Color.FromArgb(190,130,50);

			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(1433449370000 * Math.Cos((float) val*Math.PI) + 1186680000 * Math.Cos((float) val1*Math.PI),1,1433449370000 * Math.Sin((float) val*Math.PI) + 1186680000 * Math.Sin((float) val1*Math.PI),false,
				1.3452E+23,GlobalDef,2,2576000,2576000,2576000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Moon with three crater batches and a surface alternating near-black and white colours,
		/// on a circle of 3560820000. Only a fresh Atmosphere is passed, with no fields set.
		/// </summary>
		public void iapetus(Form1 frm, float val,float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 20; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1500));
			}

			for (int i = 0; i < 1500; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.005 + (float) (rndm.NextDouble() * 0.015);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1200));
			}

			for (int i = 0; i < 1000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.001 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,500+ (float) (rndm.NextDouble()*1000));
			}

			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 4000;
			Superficie.Rel2 = 10000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(12,10,8);
			Superficie.ColM = Color.FromArgb(255,255,255);
			Superficie.ColL = Color.FromArgb(12,10,8);
			Superficie.ColV1 = Color.FromArgb(22,20,18);
			Superficie.ColV2 = Color.FromArgb(255,255,255);
			Superficie.ColV3 = Color.FromArgb(255,255,255);

			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(1433449370000 * Math.Cos((float) val*Math.PI) + 3560820000 * Math.Cos((float) val1*Math.PI),1,1433449370000 * Math.Sin((float) val*Math.PI) + 3560820000 * Math.Sin((float) val1*Math.PI),false,
				1.805E+21,GlobalDef,1.9f,1492000,1492000,1424000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Small icy moon with geiser fields, shallow craters in three batches and canyons, on a
		/// circle of 237948000 around saturn's point.
		/// </summary>
		public void enceladus(Form1 frm, float val,float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 1000;
			Atmos.AtmColor = Color.FromArgb(150,220,250);
			Atmos.ViewRange = 1000000;
			Atmos.Geiser = true;
			Atmos.RelGeis = 300000;
			Atmos.DenGeis = 6;
			Atmos.FacGeis = 0.5f;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 1500; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,500+ (float) (rndm.NextDouble()*500));
			}

			for (int i = 0; i < 5000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.005 + (float) (rndm.NextDouble() * 0.015);
				Superficie.GenerateCrater(PX,PY,GR,300+ (float) (rndm.NextDouble()*500));
			}

			for (int i = 0; i < 5000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.001 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,200+ (float) (rndm.NextDouble()*300));
			}

			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 100;
			Superficie.Rel2 = 1000;
			Superficie.coast = false;
			Superficie.SeaLev = -700;
			Superficie.canyons = true;
			Superficie.RelCan = 3000;
			Superficie.DenCan = 4f;
			Superficie.FacCan = 0.37f;
			Superficie.InitialHeight = 300;
			Superficie.ColS = Color.FromArgb(30,92,125);
			Superficie.ColM = Color.FromArgb(255,255,255);
			Superficie.ColL = Color.FromArgb(255,255,255);
			Superficie.ColV1 = Color.FromArgb(255,255,255);
			Superficie.ColV2 = Color.FromArgb(255,255,255);
			Superficie.ColV3 = Color.FromArgb(255,255,255);
			Superficie.spec = 1.03f;
			Superficie.spec0 = 1.01f;
			Superficie.spec1 = 1.02f;
			Superficie.spec2 = 1.03f;
			Superficie.spec3 = 1.04f;
			Superficie.spec4 = 1.05f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(1433449370000 * Math.Cos((float) val*Math.PI) + 237948000 * Math.Cos((float) val1*Math.PI),1,1433449370000 * Math.Sin((float) val*Math.PI) + 237948000 * Math.Sin((float) val1*Math.PI),false,
				1.0805E+20,GlobalDef,1.9f,513000,502000,496000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Same placement and sizes as enceladus, but with a thicker, shorter-sighted atmosphere,
		/// weaker geisers and deeper large craters.
		/// </summary>
		public void enceladus_NR(Form1 frm, float val,float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 2000;
			Atmos.AtmColor = Color.FromArgb(150,220,250);
			Atmos.ViewRange = 5000;
			Atmos.Geiser = true;
			Atmos.RelGeis = 100000;
			Atmos.DenGeis = 6;
			Atmos.FacGeis = 0.5f;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 1500; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,1500+ (float) (rndm.NextDouble()*500));
			}

			for (int i = 0; i < 5000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.005 + (float) (rndm.NextDouble() * 0.015);
				Superficie.GenerateCrater(PX,PY,GR,700+ (float) (rndm.NextDouble()*500));
			}

			for (int i = 0; i < 5000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.001 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,200+ (float) (rndm.NextDouble()*300));
			}

			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 2000;
			Superficie.Rel2 = 1000;
			Superficie.coast = false;
			Superficie.SeaLev = -700;
			Superficie.canyons = true;
			Superficie.RelCan = 3000;
			Superficie.DenCan = 4f;
			Superficie.FacCan = 0.37f;
			Superficie.InitialHeight = 300;
			Superficie.ColS = Color.FromArgb(30,92,125);
			Superficie.ColM = Color.FromArgb(255,255,255);
			Superficie.ColL = Color.FromArgb(255,255,255);
			Superficie.ColV1 = Color.FromArgb(255,255,255);
			Superficie.ColV2 = Color.FromArgb(255,255,255);
			Superficie.ColV3 = Color.FromArgb(255,255,255);
			Superficie.spec = 1.03f;
			Superficie.spec0 = 1.01f;
			Superficie.spec1 = 1.02f;
			Superficie.spec2 = 1.03f;
			Superficie.spec3 = 1.04f;
			Superficie.spec4 = 1.05f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(1433449370000 * Math.Cos((float) val*Math.PI) + 237948000 * Math.Cos((float) val1*Math.PI),1,1433449370000 * Math.Sin((float) val*Math.PI) + 237948000 * Math.Sin((float) val1*Math.PI),false,
				1.0805E+20,GlobalDef,1.9f,513000,502000,496000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Cloud-covered, ringed body whose three size values exclude the atmosphere thickness
		/// (25500000 - 500000 = 25000000).
		/// </summary>
		public void uranus(Form1 frm, float val)
		{ 
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 500000;
			Atmos.AtmColor = Color.FromArgb(101,132,193);
			Atmos.ViewRange = 200000;
			Atmos.IntAt = 1;
			Atmos.CloudView = 1;
			Atmos.Cloudy = true;
			Atmos.CloudStrings = true;
			Atmos.CloudAura = 12000;
			Atmos.AltCloud = 310000;
			Atmos.InitialCloud = -2000;
			Atmos.RelCloud = 35000;
			Atmos.RelCloud1 = 3000;
			Atmos.DenCloud = 3;
			Atmos.FacCloud = 0.35f;
			Atmos.HorFacY = 1.5f;
			Atmos.HorFacX = 0.15f;
			Atmos.HorFacZ = 0.15f;
			Atmos.ColL = Color.FromArgb(101,132,193);
			Atmos.ColV1 = Color.FromArgb(100,130,190);
			Atmos.ColV2 = Color.FromArgb(101,132,193);
			Atmos.ColV3 = Color.FromArgb(111,142,203);
			Anelli = new Rings();

			Anelli.Exist = true;
			Anelli.Layers = 37;
			// Ring bands as in saturn, with lower alpha values and a few near-black bands near the
			// end.
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(2,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(4,110,100,100));
			Anelli.GenerateColor(Color.FromArgb(5,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(7,100,100,110));
			Anelli.GenerateColor(Color.FromArgb(9,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(1,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(10,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(12,120,120,120));
			Anelli.GenerateColor(Color.FromArgb(12,120,110,110));
			Anelli.GenerateColor(Color.FromArgb(20,110,110,120));
			Anelli.GenerateColor(Color.FromArgb(30,100,100,110));
			Anelli.GenerateColor(Color.FromArgb(40,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(50,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(20,110,120,120));
			Anelli.GenerateColor(Color.FromArgb(20,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(11,110,120,120));
			Anelli.GenerateColor(Color.FromArgb(13,110,100,100));
			Anelli.GenerateColor(Color.FromArgb(14,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(17,100,100,110));
			Anelli.GenerateColor(Color.FromArgb(28,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(36,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(22,110,110,110));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(30,100,100,100));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			Anelli.GenerateColor(Color.FromArgb(23,10,10,11));
			Anelli.GenerateColor(Color.FromArgb(42,10,11,11));
			Anelli.GenerateColor(Color.FromArgb(62,10,10,10));
			Anelli.GenerateColor(Color.FromArgb(71,10,10,10));
			Anelli.GenerateColor(Color.FromArgb(0,0,0,0));
			// The rings span 38000000 to 67000000.
			Anelli.RingRange1 = 38000000;
			Anelli.RingRange2 = 67000000;

			Superficie = new SurfaceFeatures();
			Superficie.sea = true;
			Superficie.Rel1 = 22000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(101,132,193);
			Superficie.ColM = Color.FromArgb(101,132,193);
			Superficie.ColL = Color.FromArgb(101,132,193);
			Superficie.ColV1 = Color.FromArgb(101,132,193);
			Superficie.ColV2 = Color.FromArgb(101,132,193);
			Superficie.ColV3 = Color.FromArgb(101,132,193);

			PantGame.Space.GenerateInertPlanet(2876679082000 * Math.Cos((float) val*Math.PI),1,2876679082000 * Math.Sin((float) val*Math.PI),false,
				1.0243E+25,GlobalDef,2,25500000-Atmos.AtmRange,25500000-Atmos.AtmRange,24900000-Atmos.AtmRange,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Icy moon with two crater batches and canyons, on a circle of 190900000 around uranus's
		/// point.
		/// </summary>
		public void ariel(Form1 frm, float val,float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 1000;
			Atmos.AtmColor = Color.FromArgb(150,220,250);
			Atmos.ViewRange = 2000000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 1500; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,1500+ (float) (rndm.NextDouble()*500));
			}

			for (int i = 0; i < 3000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.005 + (float) (rndm.NextDouble() * 0.015);
				Superficie.GenerateCrater(PX,PY,GR,300+ (float) (rndm.NextDouble()*500));
			}

			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 2000;
			Superficie.Rel2 = 5000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.canyons = true;
			Superficie.RelCan = 15000;
			Superficie.DenCan = 4f;
			Superficie.FacCan = 0.35f;
			Superficie.InitialHeight = 200;
			Superficie.ColS = Color.FromArgb(205,205,205);
			Superficie.ColM = Color.FromArgb(255,255,255);
			Superficie.ColL = Color.FromArgb(205,205,205);
			Superficie.ColV1 = Color.FromArgb(195,195,195);
			Superficie.ColV2 = Color.FromArgb(195,195,195);
			Superficie.ColV3 = Color.FromArgb(255,255,255);
			Superficie.spec = 1f;
			Superficie.spec0 = 1f;
			Superficie.spec1 = 1f;
			Superficie.spec2 = 1f;
			Superficie.spec3 = 1f;
			Superficie.spec4 = 1f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(2876679082000 * Math.Cos((float) val*Math.PI) + 190900000 * Math.Cos((float) val1*Math.PI),1,2876679082000 * Math.Sin((float) val*Math.PI) + 190900000 * Math.Sin((float) val1*Math.PI),false,
				1.0805E+20,GlobalDef,2,1162000,1155000,1155000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Moon with very wide craters (GR from 0.1 to 0.15) and Atmos.Exist false, on a circle of
		/// 583520000.
		/// </summary>
		public void oberon(Form1 frm, float val,float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Atmos.Exist = false;
			Atmos.AtmRange = 1000;
			Atmos.AtmColor = Color.FromArgb(150,220,250);
			Atmos.ViewRange = 2000000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 300; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.1 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,500+ (float) (rndm.NextDouble()*2500));
			}

			for (int i = 0; i < 2000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.05 + (float) (rndm.NextDouble() * 0.015);
				Superficie.GenerateCrater(PX,PY,GR,700+ (float) (rndm.NextDouble()*500));
			}
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 7000;
			Superficie.Rel2 = 5000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.canyons = true;
			Superficie.RelCan = 5000;
			Superficie.DenCan = 3f;
			Superficie.FacCan = 0.38f;
			Superficie.InitialHeight = -1000;
			Superficie.ColS = Color.FromArgb(174,163,195);
			Superficie.ColM = Color.FromArgb(205,205,205);
			Superficie.ColL = Color.FromArgb(175,161,185);
			Superficie.ColV1 = Color.FromArgb(175,162,195);
			Superficie.ColV2 = Color.FromArgb(205,202,215);
			Superficie.ColV3 = Color.FromArgb(255,255,255);
			Superficie.spec = 1f;
			Superficie.spec0 = 1f;
			Superficie.spec1 = 1f;
			Superficie.spec2 = 1f;
			Superficie.spec3 = 1f;
			Superficie.spec4 = 1f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(2876679082000 * Math.Cos((float) val*Math.PI) + 583520000 * Math.Cos((float) val1*Math.PI),1,2876679082000 * Math.Sin((float) val*Math.PI) + 583520000 * Math.Sin((float) val1*Math.PI),false,
				3.014E+21,GlobalDef,2,761000,761000,761000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Moon with wide craters and gentle canyons and Atmos.Exist false, on a circle of
		/// 435910000.
		/// </summary>
		public void titania(Form1 frm, float val,float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos = new Atmosphere();
			Atmos.Exist = false;
			Atmos.AtmRange = 1000;
			Atmos.AtmColor = Color.FromArgb(150,220,250);
			Atmos.ViewRange = 2000000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 900; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.08 + (float) (rndm.NextDouble() * 0.025);
				Superficie.GenerateCrater(PX,PY,GR,1000+ (float) (rndm.NextDouble()*1500));
			}

			for (int i = 0; i < 3000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.02 + (float) (rndm.NextDouble() * 0.02);
				Superficie.GenerateCrater(PX,PY,GR,500+ (float) (rndm.NextDouble()*500));
			}
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 5000;
			Superficie.Rel2 = 5000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.canyons = true;
			Superficie.RelCan = 10000;
			Superficie.DenCan = 2.3f;
			Superficie.FacCan = 0.27f;
			Superficie.InitialHeight = -1000;
			Superficie.ColS = Color.FromArgb(194,193,195);
			Superficie.ColM = Color.FromArgb(205,205,205);
			Superficie.ColL = Color.FromArgb(179,171,175);
			Superficie.ColV1 = Color.FromArgb(173,169,169);
			Superficie.ColV2 = Color.FromArgb(205,202,205);
			Superficie.ColV3 = Color.FromArgb(215,215,215);
			Superficie.spec = 1f;
			Superficie.spec0 = 1f;
			Superficie.spec1 = 1f;
			Superficie.spec2 = 1f;
			Superficie.spec3 = 1f;
			Superficie.spec4 = 1f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(2876679082000 * Math.Cos((float) val*Math.PI) + 435910000 * Math.Cos((float) val1*Math.PI),1,2876679082000 * Math.Sin((float) val*Math.PI) + 435910000 * Math.Sin((float) val1*Math.PI),false,
				3.014E+21,GlobalDef,2,788400,788020,787602,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Cloud-covered body with deep-starting clouds (InitialCloud -15000) and sizes reduced by
		/// AtmRange, e.g. 24700000 - 500000 = 24200000.
		/// </summary>
		public void neptune(Form1 frm, float val)
		{ 
			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 500000;
			Atmos.AtmColor = Color.FromArgb(51,112,245);
			Atmos.ViewRange = 250000;
			Atmos.IntAt = 1;
			Atmos.CloudView = 1;
			Atmos.Cloudy = true;
			Atmos.CloudStrings = true;
			Atmos.CloudAura = 20000;
			Atmos.AltCloud = 410000;
			Atmos.InitialCloud = -15000;
			Atmos.RelCloud = 35000;
			Atmos.RelCloud1 = 23000;
			Atmos.DenCloud = 3;
			Atmos.FacCloud = 0.35f;
			Atmos.HorFacY = 1.5f;
			Atmos.HorFacX = 0.25f;
			Atmos.HorFacZ = 0.25f;
			Atmos.ColC = Color.FromArgb(255,225,205);
			Atmos.ColL = Color.FromArgb(31,122,225);
			Atmos.ColV1 = Color.FromArgb(71,132,235);
			Atmos.ColV2 = Color.FromArgb(81,152,245);
			Atmos.ColV3 = Color.FromArgb(91,172,255);
			Anelli = new Rings();

			Superficie = new SurfaceFeatures();
			Superficie.sea = true;
			Superficie.Rel1 = 3000;
			Superficie.SeaLev = 0;
			Superficie.ColS = Color.FromArgb(51,112,245);
			Superficie.ColM = Color.FromArgb(51,112,245);
			Superficie.ColL = Color.FromArgb(51,112,245);
			Superficie.ColV1 = Color.FromArgb(51,112,245);
			Superficie.ColV2 = Color.FromArgb(51,112,245);
			Superficie.ColV3 = Color.FromArgb(51,112,245);

			PantGame.Space.GenerateInertPlanet(4503443661000 * Math.Cos((float) val*Math.PI),1,4503443661000 * Math.Sin((float) val*Math.PI),false,
				1.0243E+25,GlobalDef,2,24700000-Atmos.AtmRange,24700000-Atmos.AtmRange,24300000-Atmos.AtmRange,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Moon with 9300 craters, canyons and pinkish ice colours, on a circle of 354759000 around
		/// neptune's point.
		/// </summary>
		public void triton(Form1 frm, float val,float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 8000;
			Atmos.AtmColor = Color.FromArgb(110,120,250);
			Atmos.ViewRange = 1000000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 300; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.02 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,2500+ (float) (rndm.NextDouble()*500));
			}

			for (int i = 0; i < 9000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,750+ (float) (rndm.NextDouble()*500));
			}
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 5000;
			Superficie.Rel2 = 10000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.canyons = true;
			Superficie.RelCan = 10000;
			Superficie.DenCan = 3f;
			Superficie.FacCan = 0.5f;
			Superficie.InitialHeight = -300;
			Superficie.ColS = Color.FromArgb(255,170,150);
			Superficie.ColM = Color.FromArgb(255,255,255);
			Superficie.ColL = Color.FromArgb(200,225,255);
			Superficie.ColV1 = Color.FromArgb(255,255,255);
			Superficie.ColV2 = Color.FromArgb(219,179,225);
			Superficie.ColV3 = Color.FromArgb(255,255,255);
			Superficie.spec = 1.30f;
			Superficie.spec0 = 1.2f;
			Superficie.spec1 = 1.05f;
			Superficie.spec2 = 1.02f;
			Superficie.spec3 = 1.02f;
			Superficie.spec4 = 1.03f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(4503443661000 * Math.Cos((float) val*Math.PI) + 354759000 * Math.Cos((float) val1*Math.PI),1,4503443661000 * Math.Sin((float) val*Math.PI) + 354759000 * Math.Sin((float) val1*Math.PI),false,
				2.14E+22,GlobalDef,1.9f,1353000,1353000,1313000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Body with the same crater and canyon recipe as the triton method, placed alone on a
		/// circle of 7311000000000.
		/// </summary>
		public void pluto(Form1 frm, float val)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 8000;
			Atmos.AtmColor = Color.FromArgb(110,120,250);
			Atmos.ViewRange = 1000000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 300; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.02 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,2500+ (float) (rndm.NextDouble()*500));
			}

			for (int i = 0; i < 9000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,750+ (float) (rndm.NextDouble()*500));
			}
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 5000;
			Superficie.Rel2 = 10000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.canyons = true;
			Superficie.RelCan = 10000;
			Superficie.DenCan = 3f;
			Superficie.FacCan = 0.5f;
			Superficie.InitialHeight = 0;
			Superficie.ColS = Color.FromArgb(95,90,100);
			Superficie.ColM = Color.FromArgb(155,135,100);
			Superficie.ColL = Color.FromArgb(200,200,200);
			Superficie.ColV1 = Color.FromArgb(255,255,200);
			Superficie.ColV2 = Color.FromArgb(169,155,150);
			Superficie.ColV3 = Color.FromArgb(175,165,152);
			Superficie.spec = 1.02f;
			Superficie.spec0 = 1.01f;
			Superficie.spec1 = 1.05f;
			Superficie.spec2 = 1.02f;
			Superficie.spec3 = 1.02f;
			Superficie.spec4 = 1.03f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(7311000000000 * Math.Cos((float) val*Math.PI),1,7311000000000 * Math.Sin((float) val*Math.PI),false,
				1.305E+22,GlobalDef,2,1153000,1161000,1153000,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Companion placed on a circle of 17536000 around pluto's point, with the same crater
		/// recipe and darker colours.
		/// </summary>
		public void charon(Form1 frm, float val, float val1)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Atmos.Exist = true;
			Atmos.AtmRange = 8000;
			Atmos.AtmColor = Color.FromArgb(110,120,250);
			Atmos.ViewRange = 1000000;
			Superficie = new SurfaceFeatures();
			for (int i = 0; i < 300; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.02 + (float) (rndm.NextDouble() * 0.05);
				Superficie.GenerateCrater(PX,PY,GR,2500+ (float) (rndm.NextDouble()*500));
			}

			for (int i = 0; i < 9000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.01 + (float) (rndm.NextDouble() * 0.005);
				Superficie.GenerateCrater(PX,PY,GR,750+ (float) (rndm.NextDouble()*500));
			}
			Superficie.InsertCraters();
			Superficie.sea = false;
			Superficie.Rel1 = 5000;
			Superficie.Rel2 = 10000;
			Superficie.coast = false;
			Superficie.SeaLev = 0;
			Superficie.canyons = true;
			Superficie.RelCan = 10000;
			Superficie.DenCan = 3f;
			Superficie.FacCan = 0.5f;
			Superficie.InitialHeight = 200;
			Superficie.ColS = Color.FromArgb(125,120,130);
			Superficie.ColM = Color.FromArgb(170,175,100);
			Superficie.ColL = Color.FromArgb(40,40,40);
			Superficie.ColV1 = Color.FromArgb(155,145,100);
			Superficie.ColV2 = Color.FromArgb(173,165,130);
			Superficie.ColV3 = Color.FromArgb(195,165,122);
			Superficie.spec = 1.03f;
			Superficie.spec0 = 1.01f;
			Superficie.spec1 = 1.05f;
			Superficie.spec2 = 1.02f;
			Superficie.spec3 = 1.04f;
			Superficie.spec4 = 1.03f;
			Anelli = new Rings();
			PantGame.Space.GenerateInertPlanet(7311000000000 * Math.Cos((float) val*Math.PI) + 17536000 * Math.Cos((float) val1*Math.PI),1,7311000000000 * Math.Sin((float) val*Math.PI) + 17536000 * Math.Sin((float) val1*Math.PI),false,
				1.5E+21,GlobalDef,2,605500,605500,605500,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Small irregular body created with GenerateInertComet on a circle of 322000000000. It has
		/// a bright white surface and a thin atmosphere.
		/// </summary>
		public void comet(Form1 frm, float val)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Superficie = new SurfaceFeatures();
			Anelli = new Rings();
			Atmos.Exist = true;
			// The literal with leading zeros is plain decimal 95000 in C#.
			Atmos.AtmRange = 00095000;
			Atmos.AtmColor = Color.FromArgb(220,240,250);
			Atmos.ViewRange = 10000;
			Superficie.sea = false;
			Superficie.Rel1 = 7000;
			Superficie.Rel2 = 3000;
			for (int i = 0; i < 10; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.1 + (float) (rndm.NextDouble() * 0.1);
				Superficie.GenerateCrater(PX,PY,GR,300+ (float) (rndm.NextDouble()*300));
			}
			
			for (int i = 0; i < 1000; i++)
			{
				// The second batch spreads positions by 1.3, so PX and PY range over (-1.3, 1.3).
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()) * 1.3f; PY = (float) (rndm.NextDouble() - rndm.NextDouble()) * 1.3f;
				GR = (float) 0.02 + (float) (rndm.NextDouble() * 0.03);
				Superficie.GenerateCrater(PX,PY,GR,100+ (float) (rndm.NextDouble()*200));
			}

			Superficie.InsertCraters();
			Superficie.SeaLev = -5000;
			Superficie.ColS = Color.FromArgb(250,250,250);
			Superficie.ColM = Color.FromArgb(250,250,250);
			Superficie.ColL = Color.FromArgb(250,250,250);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			Anelli = new Rings();
			// Passes a fixed 101 where the other comet-style methods pass GlobalDef; the three
			// unequal size values make the body irregular.
			PantGame.Space.GenerateInertComet(322000000000 * Math.Cos((float) val*Math.PI),1,322000000000 * Math.Sin((float) val*Math.PI),
			false,true,21000000000,101,2,32450,23460,22350,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Same recipe as comet with a smaller atmosphere, SeaLev -1000, GlobalDef detail and
		/// swapped size values.
		/// </summary>
		public void comet_NR(Form1 frm, float val)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Superficie = new SurfaceFeatures();
			Anelli = new Rings();
			Atmos.Exist = true;
			Atmos.AtmRange = 3000;
			Atmos.AtmColor = Color.FromArgb(220,240,250);
			Atmos.ViewRange = 5000;
			Superficie.sea = false;
			Superficie.Rel1 = 7000;
			Superficie.Rel2 = 2000;
			for (int i = 0; i < 10; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.1 + (float) (rndm.NextDouble() * 0.1);
				Superficie.GenerateCrater(PX,PY,GR,300+ (float) (rndm.NextDouble()*300));
			}
			
			for (int i = 0; i < 1000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()) * 1.3f; PY = (float) (rndm.NextDouble() - rndm.NextDouble()) * 1.3f;
				GR = (float) 0.02 + (float) (rndm.NextDouble() * 0.03);
				Superficie.GenerateCrater(PX,PY,GR,100+ (float) (rndm.NextDouble()*200));
			}
			Superficie.InsertCraters();
			Superficie.SeaLev = -1000;
			Superficie.ColS = Color.FromArgb(250,250,250);
			Superficie.ColM = Color.FromArgb(250,250,250);
			Superficie.ColL = Color.FromArgb(250,250,250);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			Anelli = new Rings();
			PantGame.Space.GenerateInertComet(322000000000 * Math.Cos((float) val*Math.PI),1,322000000000 * Math.Sin((float) val*Math.PI),
				false,true,21000000000,GlobalDef,2,22450,23460,32350,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// Comet-style body without atmosphere settings, with a very low SeaLev of -50000 and the
		/// same two crater batches, on the comet circle.
		/// </summary>
		public void asteroid(Form1 frm, float val)
		{ 
			float PX, PY, GR;

			Random rndm = new Random();

			Rings Anelli = new Rings();

			Atmosphere Atmos = new Atmosphere();
			SurfaceFeatures Superficie = new SurfaceFeatures();
			Atmos = new Atmosphere();
			Superficie = new SurfaceFeatures();
			Anelli = new Rings();
			Superficie.sea = false;
			Superficie.Rel1 = 3500;
			Superficie.Rel2 = 2000;
			for (int i = 0; i < 10; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()); PY = (float) (rndm.NextDouble() - rndm.NextDouble());
				GR = (float) 0.1 + (float) (rndm.NextDouble() * 0.1);
				Superficie.GenerateCrater(PX,PY,GR,300+ (float) (rndm.NextDouble()*300));
			}
			
			for (int i = 0; i < 1000; i++)
			{
				PX = (float) (rndm.NextDouble() - rndm.NextDouble()) * 1.3f; PY = (float) (rndm.NextDouble() - rndm.NextDouble()) * 1.3f;
				GR = (float) 0.02 + (float) (rndm.NextDouble() * 0.03);
				Superficie.GenerateCrater(PX,PY,GR,100+ (float) (rndm.NextDouble()*200));
			}
			Superficie.InsertCraters();
			Superficie.SeaLev = -50000;
			Superficie.ColS = Color.FromArgb(250,250,250);
			Superficie.ColM = Color.FromArgb(250,250,250);
			Superficie.ColL = Color.FromArgb(250,250,250);
			Superficie.ColV1 = Color.FromArgb(255,255,215);
			Superficie.ColV2 = Color.FromArgb(255,255,215);
			Superficie.ColV3 = Color.FromArgb(255,255,215);

			PantGame.Space.GenerateInertComet(322000000000 * Math.Cos((float) val*Math.PI),1,322000000000 * Math.Sin((float) val*Math.PI),
			false,true,21000000000,GlobalDef,2,32450,23460,42350,Atmos,Superficie,Anelli);
		}

		/// <summary>
		/// KeyValue codes follow the Windows Forms Keys values: 38 Up, 40 Down, 37 Left, 39 Right,
		/// 107 Add, 109 Subtract and 112 to 122 F1 to F11. Arrows adjust Gx and Gy by one MG step,
		/// numpad plus and minus change RealVx, and function keys move Ships[0] next to a chosen
		/// body.
		/// </summary>
		private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyValue == 38)
			{
				// Up lowers Gx by one MGx step and Down raises it; Left and Right do the same for
				// Gy.
				PantGame.Space.Ships[0].Gx -= PantGame.Space.Ships[0].MGx*1;
			}
			if (e.KeyValue == 40)
			{
				PantGame.Space.Ships[0].Gx += PantGame.Space.Ships[0].MGx*1;
			}
			if (e.KeyValue == 37)
			{
				PantGame.Space.Ships[0].Gy -= PantGame.Space.Ships[0].MGy*1;
			}
			if (e.KeyValue == 39)
			{
				PantGame.Space.Ships[0].Gy += PantGame.Space.Ships[0].MGy*1;
			}
			if (e.KeyValue == 107)
			{
				// Numpad plus adds 3500 to RealVx and numpad minus takes 3500 away; the other axes
				// are not touched.
				PantGame.Space.Ships[0].RealVx += 3500;
			}
			if (e.KeyValue == 109)
			{
				PantGame.Space.Ships[0].RealVx -= 3500;
			}
			// F1: Ships[0] is placed at offset (-1, -794600, -20000) from Ships[15]. The re-basing
			// in Form1_Load is not repeated, so Ships[0] leaves the origin.
			if (e.KeyValue == 112)
			{
				int P = 15;

				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-1;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-794600;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-20000;

				// Runs the tick twice at once and sets ActualizeVal to -1 after each run. The
				// second run and the next timer tick therefore both start on the forced-update
				// path. The first run relies on the module checks, which see the large jump in
				// direction and distance.
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}

			// F2: offset (+123600000, -68600000, 0) from Ships[7], followed by the same two forced
			// ticks.
			if (e.KeyValue == 113)
			{
				int P = 7;

				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X+123600000;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-68600000;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-0;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}
			
			// F3: offset (-1, -64600, -20000) from Ships[24].
			if (e.KeyValue == 114)
			{
				int P = 24;

				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-1;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-64600;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-20000;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}

			// F4: offset (-1, -1646000, -1200000) from Ships[23].
			if (e.KeyValue == 115)
			{
				int P = 23;

				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-1;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-1646000;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-1200000;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}

			// F5: offset (-1, -3500000, -1100000) from Ships[2].
			if (e.KeyValue == 116)
			{
				int P = 2;
				
				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-1;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-3500000;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-1100000;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}

			// F6: offset (-1, -1100000, -3100000) from Ships[21].
			if (e.KeyValue == 117)
			{
				int P = 21;
				
				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-1;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-1100000;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-3100000;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}
			// F7: offset (-1, -5950000, -12200000) from Ships[3].
			if (e.KeyValue == 118)
			{
				int P = 3;

				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-1;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-5950000;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-12200000;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}

			// F8: offset (-1, -2950000, -1200000) from Ships[5].
			if (e.KeyValue == 119)
			{
				int P = 5;

				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-1;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-2950000;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-1200000;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}

			// F9: offset (-1, -4950000, -2200000) from Ships[6], the same body Form1_Load uses as
			// the start anchor.
			if (e.KeyValue == 120)
			{
				int P = 6;

				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-1;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y-4950000;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-2200000;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}

			// F10: offset (-34600000, +50000000, -22000000) from Ships[16].
			if (e.KeyValue == 121)
			{
				int P = 16;

				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-34600000;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y+50000000;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-22000000;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}

			// F11: offset (-1460000, +30000000, -1200000) from Ships[20].
			if (e.KeyValue == 122)
			{
				int P = 20;

				PantGame.Space.Ships[0].X = PantGame.Space.Ships[P].X-1460000;
				PantGame.Space.Ships[0].Y = PantGame.Space.Ships[P].Y+30000000;
				PantGame.Space.Ships[0].Z = PantGame.Space.Ships[P].Z-1200000;
				
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
				timer1_Tick(sender,e);PantGame.Space.ActualizeVal = -1;
			}
		}
	}
}
