/*
 * Holds every body of the scene in growable arrays: ship templates in TShips, ships together with
 * inert planets, stars and comets in Ships, and asteroids in Aster. The generator methods append
 * one body each, copying a template or the given parameters and building its modules through
 * GenerateModule; when a ring is requested it is built first, so the main ellipsoid then sits at
 * module index 1. Calculate1 advances one frame: it picks detail levels by distance to Ships[0],
 * moves every body, pushes overlapping modules apart and sets each ship's o point. Calculate2,
 * when ActualizeVal is 0, moves the origin to Ships[0]. Calculate1 reads Ships[8], so it needs at
 * least nine entries in Ships.
 */
using System.Drawing;
using Microsoft.DirectX;

namespace SpaceExplorer
{
		class Universe
		{
			public int S_Count = 0;//Кол-во кораблей во вселенной
			public int A_Count = 0;//Кол-во астероидов во вселенной

			/// <summary>
			/// Calculate2 fills these from Ships[0] (position, which it has just zeroed, and
			/// Trn_e.DAX..DAZ); Calculate1 passes them to Actualize of asteroids and of ships whose
			/// first module is projected.
			/// </summary>
			public double Lpx, Lpy, Lpz, Ldx, Ldy, Ldz;//Информция для отсчета звезд

			/// <summary>
			/// Grows by exactly one slot per asteroid, so its length always equals A_Count.
			/// </summary>
			public Asteroid[] Aster = null;

			/// <summary>
			/// Ships, planets, stars and comets share this array; GenerateShip grows it by 10, so
			/// slots past S_Count can be null, and loops must stop at S_Count.
			/// </summary>
			public StarShip[] Ships = null;
			/// <summary>
			/// Indexed by the Kind argument of GenerateShip; its length equals the number of
			/// Generate_TShip calls.
			/// </summary>
			public TStarShip[] TShips = null;

			//SW
			public void GenerateAsteroid(double X, double Y, double Z, bool Spec, bool planet, double Mass, int h, float c, double Rad1, double Rad2, double Rad3, Atmosphere At, SurfaceFeatures Sf, Rings Rg)
			{//Генерация астероидов
				if (Aster == null)
				{
					// Initial one-slot array; the element created here is replaced at the common
					// assignment below.
					Aster = new Asteroid[1];
					Aster[A_Count] = new Asteroid();
				}
				else if (A_Count == Aster.Length)
				{
					Asteroid[] bk = Aster;
					// Grows by one slot, and only when full: after the third call the array holds
					// three asteroids and A_Count is 3.
					Aster = new Asteroid[Aster.Length + 1];

					for (int i = 0; i < bk.Length; i++)
						Aster[i] = bk[i];
				}

				Aster[A_Count] = new Asteroid();

				Aster[A_Count].X = X;
				Aster[A_Count].Y = Y;
				Aster[A_Count].Z = Z;
				Aster[A_Count].Spec = Spec;

				Aster[A_Count].Mass = Mass;
				Aster[A_Count].AccX = 0;
				Aster[A_Count].AccY = 0;
				Aster[A_Count].AccZ = 0;

				// The asteroid's single module is centred on the body (offset 0,0,0) with the
				// three radii of the ellipsoid.
				Aster[A_Count].GenerateModule(0, 0, 0, Rad1, Rad2, Rad3, h, c, true);

				A_Count++;
			}
			//SV

			//SW
			public void Generate_TShip(TStarShip StrShp)
			{//Генерация корабля (ШАБЛОН)
				if (TShips == null)
				{
					TShips = new TStarShip[1];
					TShips[0] = new TStarShip();
				}
				else
				{
					TStarShip[] bk = TShips;
					// Unlike the other generators this one grows on every call, so the new
					// template is always at the last index.
					TShips = new TStarShip[TShips.Length + 1];

					for (int i = 0; i < bk.Length; i++)
						TShips[i] = bk[i];
				}

				int j = TShips.Length - 1;
				TShips[j] = new TStarShip();

				TShips[j].Spec = StrShp.Spec;

				TShips[j].AccX = StrShp.AccX;
				TShips[j].AccY = StrShp.AccY;
				TShips[j].AccZ = StrShp.AccZ;

				TShips[j].Mass = StrShp.Mass;

				TShips[j].MaxV = StrShp.MaxV;
				TShips[j].MGx = StrShp.MGx;
				TShips[j].MGy = StrShp.MGy;
				TShips[j].MGz = StrShp.MGz;

				// Only module geometry and h, c are taken from the template's modules; surface,
				// atmosphere and rings are not passed.
				for (int i = 0; i < StrShp.M_Count; i++)
					TShips[j].GenerateModule(StrShp.Modules[i].RX,
						StrShp.Modules[i].RY,
						StrShp.Modules[i].RZ,
					StrShp.Modules[i].RadiX,
					StrShp.Modules[i].RadiY,
					StrShp.Modules[i].RadiZ,
					StrShp.Modules[i].h,
					StrShp.Modules[i].c);//Передаем данные по скелетной модели
			}
			//SV
			//SW
			public void GenerateShip(double X, double Y, double Z, int Kind, Color Coll, SurfaceFeatures Sf, Atmosphere At, Rings Rg)
			{//Генерация корабля (В пространстве, прриведение шаблона к требуемым наствойкам)
				if (Ships == null)
				{
					Ships = new StarShip[1];
					Ships[S_Count] = new StarShip();
				}
				else if (S_Count == Ships.Length)
				{
					StarShip[] bk = Ships;
					// Grows by ten slots at a time, so spare slots may follow S_Count.
					Ships = new StarShip[Ships.Length + 10];

					for (int i = 0; i < bk.Length; i++)
						Ships[i] = bk[i];
				}

				Ships[S_Count] = new StarShip();

				Ships[S_Count].X = X;
				Ships[S_Count].Y = Y;
				Ships[S_Count].Z = Z;

				// Trn_e's centre starts at the spawn point; Calculate1 measures detail distances
				// from Ships[0].Trn_e, and Calculate2 shifts it together with X, Y, Z.
				Ships[S_Count].Trn_e.CX = X;
				Ships[S_Count].Trn_e.CY = Y;
				Ships[S_Count].Trn_e.CZ = Z;

				// Kind must be below TShips.Length, so the template has to be registered through
				// Generate_TShip first.
				Ships[S_Count].Spec = TShips[Kind].Spec;

				Ships[S_Count].AccX = TShips[Kind].AccX;
				Ships[S_Count].AccY = TShips[Kind].AccY;
				Ships[S_Count].AccZ = TShips[Kind].AccZ;

				Ships[S_Count].Mass = TShips[Kind].Mass;

				Ships[S_Count].MaxV = TShips[Kind].MaxV;
				Ships[S_Count].MGx = TShips[Kind].MGx;
				Ships[S_Count].MGy = TShips[Kind].MGy;
				Ships[S_Count].MGz = TShips[Kind].MGz;

				// When a ring is wanted it becomes module 0, ahead of the template modules.
				if (Rg.Exist)
					Ships[S_Count].GenerateModule(0, 0, 0, 0, 0, 0, 15, 0, new SurfaceFeatures(), new Atmosphere(), Rg, false, false, false);

				for (int i = 0; i < TShips[Kind].M_Count; i++)
				{
					Ships[S_Count].GenerateModule(TShips[Kind].Modules[i].RX,
						TShips[Kind].Modules[i].RY,
						TShips[Kind].Modules[i].RZ,
					TShips[Kind].Modules[i].RadiX,
					TShips[Kind].Modules[i].RadiY,
					TShips[Kind].Modules[i].RadiZ,
					TShips[Kind].Modules[i].h,
					TShips[Kind].Modules[i].c,
					Sf, At, new Rings(), false, false, false);//Передаем данные по скелетной модели

					// Colours the module at M_Count - 1, the one GenerateModule has just added.
					Ships[S_Count].Modules[Ships[S_Count].M_Count - 1].Surf.ColL = Coll;

				}

				S_Count++;
			}
			//SV
			//SW
			public void GenerateInertPlanet(double X, double Y, double Z, bool Spec, double Mass, int h, float c, double Rad1, double Rad2, double Rad3, Atmosphere At, SurfaceFeatures Sf, Rings Rg)
			{//Генерация инертного космического тела с основной поверхностью в виде эллипсоида
				if (Ships == null)
				{
					Ships = new StarShip[1];
					Ships[S_Count] = new StarShip();
				}
				else if (S_Count == Ships.Length)
				{
					StarShip[] bk = Ships;
					Ships = new StarShip[Ships.Length + 1];

					for (int i = 0; i < bk.Length; i++)
						Ships[i] = bk[i];
				}

				Ships[S_Count] = new StarShip();

				Ships[S_Count].X = X;
				Ships[S_Count].Y = Y;
				Ships[S_Count].Z = Z;
				Ships[S_Count].Spec = Spec;

				Ships[S_Count].Mass = Mass;
				Ships[S_Count].AccX = 0;
				Ships[S_Count].AccY = 0;
				Ships[S_Count].AccZ = 0;

				// Inert bodies get no acceleration, top speed or MG values; their motion in
				// Calculate1 comes from CalculateInert.
				Ships[S_Count].MaxV = 0;
				Ships[S_Count].MGx = 0;
				Ships[S_Count].MGy = 0;
				Ships[S_Count].MGz = 0;

				// The ring, if any, goes in as module 0; Calculate1 then reads maxR from module 1
				// when Modules[0].Anell.Exist is set.
				if (Rg.Exist)
					Ships[S_Count].GenerateModule(0, 0, 0, 0, 0, 0, h, 0, new SurfaceFeatures(), new Atmosphere(), Rg, true, false, false);

				Ships[S_Count].GenerateModule(0, 0, 0, Rad1, Rad2, Rad3, h, c, Sf, At, new Rings(), true, true, false);

				S_Count++;
			}
			//SV
			//SW
			public void GenerateInertStar(double X, double Y, double Z, bool Spec, double Mass, int h, float c, double Rad1, double Rad2, double Rad3, Atmosphere At, SurfaceFeatures Sf, Rings Rg)
			{//Генерация инертного космического тела с основной поверхностью в виде эллипсоида
				if (Ships == null)
				{
					Ships = new StarShip[1];
					Ships[S_Count] = new StarShip();
				}
				else if (S_Count == Ships.Length)
				{
					StarShip[] bk = Ships;
					Ships = new StarShip[Ships.Length + 1];

					for (int i = 0; i < bk.Length; i++)
						Ships[i] = bk[i];
				}

				Ships[S_Count] = new StarShip();

				Ships[S_Count].X = X;
				Ships[S_Count].Y = Y;
				Ships[S_Count].Z = Z;
				Ships[S_Count].Spec = Spec;

				Ships[S_Count].Mass = Mass;
				Ships[S_Count].AccX = 0;
				Ships[S_Count].AccY = 0;
				Ships[S_Count].AccZ = 0;

				Ships[S_Count].MaxV = 0;
				Ships[S_Count].MGx = 0;
				Ships[S_Count].MGy = 0;
				Ships[S_Count].MGz = 0;

				if (Rg.Exist)
					Ships[S_Count].GenerateModule(0, 0, 0, 0, 0, 0, h, 0, new SurfaceFeatures(), new Atmosphere(), Rg, true, false, false);

				// Same as GenerateInertPlanet except the last GenerateModule flag, which is true
				// here.
				Ships[S_Count].GenerateModule(0, 0, 0, Rad1, Rad2, Rad3, h, c, Sf, At, new Rings(), true, true, true);

				S_Count++;
			}
			//SV
			//SW
			public void GenerateInertComet(double X, double Y, double Z, bool Spec, bool planet, double Mass, int h, float c, double Rad1, double Rad2, double Rad3, Atmosphere At, SurfaceFeatures Sf, Rings Rg)
			{//Генерация кометы, мерцающего инертного космического тела
				if (Ships == null)
				{
					Ships = new StarShip[1];
					Ships[S_Count] = new StarShip();
				}
				else if (S_Count == Ships.Length)
				{
					StarShip[] bk = Ships;
					Ships = new StarShip[Ships.Length + 1];

					for (int i = 0; i < bk.Length; i++)
						Ships[i] = bk[i];
				}

				Ships[S_Count] = new StarShip();

				Ships[S_Count].X = X;
				Ships[S_Count].Y = Y;
				Ships[S_Count].Z = Z;
				Ships[S_Count].Spec = Spec;


				Ships[S_Count].Mass = Mass;
				Ships[S_Count].AccX = 0;
				Ships[S_Count].AccY = 0;
				Ships[S_Count].AccZ = 0;

				Ships[S_Count].MaxV = 0;
				Ships[S_Count].MGx = 0;
				Ships[S_Count].MGy = 0;
				Ships[S_Count].MGz = 0;

				if (Rg.Exist)
					Ships[S_Count].GenerateModule(0, 0, 0, 0, 0, 0, h, 0, new SurfaceFeatures(), new Atmosphere(), Rg, true, false, false);

				// The loop runs once, adding a single main module after the optional ring.
				for (int i = 0; i < 1; i++)
					Ships[S_Count].GenerateModule(0, 0, 0, Rad1, Rad2, Rad3, h, c, Sf, At, new Rings(), true, true, false);//Передаем данные по скелетной модели

				S_Count++;
			}
			//SV
			public int ActualizeVal = -1;//Выбор системы для прорисовки
			/// <summary>
			/// Dvs, Update and Update2 are public switches; Calculate1 reads Update and Update2.
			/// </summary>
			public int Dvs = 2;//Частота пересчета видимости объектов
			public bool Update = true;//Обращение к функции отбраковки
			public bool Update2 = true;//Обращение к функции дальнего плана, расчету аналоговых точек и сетке

			public void Calculate1(float LastFrameRate)
			{//Расчет новых координат для корабля, просчет координат интересующих точек, и рикошетов +

				for (int j = 0; j < this.S_Count; j++)
				{
					for (int m = 0; m < Ships[j].M_Count; m++)
					{
						// Detail is recomputed for unprojected modules on every call, and for
						// projected ones only when ActualizeVal is 0.
						if (ActualizeVal == 0 | !Ships[j].Modules[m].Projected)
						{//Расчет, какую силу детализации отобразить при прорисовке C & A, баловство +

							double Kx = Ships[0].Trn_e.CX - Ships[j].Modules[m].X;
							double Ky = Ships[0].Trn_e.CY - Ships[j].Modules[m].Y;
							double Kz = Ships[0].Trn_e.CZ - Ships[j].Modules[m].Z;
							double Dist = System.Math.Sqrt(Kx * Kx + Ky * Ky + Kz * Kz);

							// For projected bodies the distance is lengthened by the fifth root of
							// the relative speed times maxR / 2.5 of the main ellipsoid, so a fast
							// closing speed lowers the detail.
							if (Ships[j].Modules[m].Projected)
							{
								Kx = Ships[0].VX - Ships[j].VX;
								Ky = Ships[0].VY - Ships[j].VY;
								Kz = Ships[0].VZ - Ships[j].VZ;
								if (!Ships[j].Modules[0].Anell.Exist)
									Dist += System.Math.Pow(System.Math.Sqrt(Kx * Kx + Ky * Ky + Kz * Kz), 0.2) * Ships[j].Modules[0].maxR / 2.5;
								else
									Dist += System.Math.Pow(System.Math.Sqrt(Kx * Kx + Ky * Ky + Kz * Kz), 0.2) * Ships[j].Modules[1].maxR / 2.5;
							}

							// Detail factor, capped at 2. Example: ExtRad 10, Dist 100 gives Hp
							// 0.8; with rh 20 the step is (int)(20 * 0.8 / 4) * 2 = 8, so h is 13
							// for an unprojected module and 11 for a projected one. At Dist 0 a
							// positive ExtRad gives infinity, which the cap turns into 2.
							double Hp = Ships[j].ExtRad * 8 / Dist;
							if (Hp > 2)
								Hp = 2;

							if (!Ships[j].Modules[m].Projected)
							{
								if (Update2)
								{
									// Both formulas always give an odd h, at least 5 here and 3 in
									// the projected branch; this h bounds the PList rows read by
									// the collision loops.
									Ships[j].Modules[m].h = 5 + (int)(Ships[j].Modules[m].rh * Hp / 4) * 2;
								}
							}
							else
							{
								Ships[j].Modules[m].h = 3 + (int)(Ships[j].Modules[m].rh * Hp / 4) * 2;
							}
						}

					}
				}

				for (int j = 0; j < this.A_Count; j++)
				{//Расчет детализации для астеройдов
					// Asteroid distances are measured from Aster[0]'s Trn_e centre, not from
					// Ships[0].
					double Kx = Aster[0].Trn_e.CX - Aster[j].Modules.X;
					double Ky = Aster[0].Trn_e.CY - Aster[j].Modules.Y;
					double Kz = Aster[0].Trn_e.CZ - Aster[j].Modules.Z;
					double Dist = System.Math.Sqrt(Kx * Kx + Ky * Ky + Kz * Kz);

					double Hp = Aster[j].ExtRad * 8 / Dist;
					if (Hp > 2)
						Hp = 2;

					// Every asteroid gets detail level 3 here, whatever its distance.
					Aster[j].Modules.h = 3;
				}

				for (int j = 0; j < this.A_Count; j++)
				{//Расчет коорднат		
					Aster[j].CalculateInert();

					// Asteroids are refreshed for drawing only when ActualizeVal is 0; their
					// positions advance on every call.
					if (ActualizeVal == 0)
						Aster[j].Actualize(ActualizeVal, Lpx, Lpy, Lpz, Ldx, Ldy, Ldz);
				}

				for (int j = 0; j < this.S_Count; j++)
				{//Расчет импульсов двигателей корабля
					for (int n = 0; n < Ships[j].M_Count; n++)
					{
						Ships[j].Modules[n].Counter += Ships[j].Modules[n].CounSum;
					}

					// Modules[0].Projected decides the kind of motion: unprojected bodies fly as
					// ships with the frame rate and the Update2 switch, projected ones move
					// inertly with Update and the light data in Lpx..Ldz.
					if (!Ships[j].Modules[0].Projected)
					{
						Ships[j].CalculateShip(LastFrameRate);
						Ships[j].Actualize(ActualizeVal, Update2, 0, 0, 0, 0, 0, 0);
					}
					else
					{
						Ships[j].CalculateInert();
						Ships[j].Actualize(ActualizeVal, Update, Lpx, Lpy, Lpz, Ldx, Ldy, Ldz);
					}
				}

				// Scaling divisor for the push shares; with 1 it leaves them unchanged and
				// ImpactRot receives 100.
				double dms = 1;

				for (int j = 0; j < this.S_Count; j++)
				{
					for (int n = 0; n < Ships[j].M_Count; n++)
					{
						if (Ships[j].Modules[n].DtCo1.List != null)
						{
							for (int m = 0; m < Ships[j].Modules[n].DtCo1.List.Length; m++)
							{
								// DtCo1.List and DtCo2.List are read in parallel: entry m names
								// the other ship and its module to test against this module.
								int Vx = Ships[j].Modules[n].DtCo1.List[m];
								int Ax = Ships[j].Modules[n].DtCo2.List[m];

								Vector Vrt, Vrt2, Vrtv;

								Vrt = new Vector();
								Vrt2 = new Vector();
								Vrtv = new Vector();

								float[] DimP;

								float[] ch = new float[4] { 0, 0, 0, 0 };

								DimP = ch;

								// The module with the smaller maxR supplies its points (rows 0 to
								// h - 1 of PList), and the larger module's Collision tests each
								// point.
								if (Ships[Vx].Modules[Ax].maxR < Ships[j].Modules[n].maxR)
								{
									for (int o = 0; o < Ships[Vx].Modules[Ax].h; o++)
										for (int i = 0; i < Ships[Vx].Modules[Ax].PList[o].Length; i++)
										{
											DimP = Ships[j].Modules[n].Collision(0, Ships[Vx].Modules[Ax].PList[o][i].X, Ships[Vx].Modules[Ax].PList[o][i].Y, Ships[Vx].Modules[Ax].PList[o][i].Z, 0);

											// A negative fourth value means the point lies inside;
											// the first three give the push direction and -D the
											// depth.
											if (DimP[3] < 0)
											{
												float X = DimP[0];
												float Y = DimP[1];
												float Z = DimP[2];
												float D = DimP[3];

												// Each ship is pushed by the other's mass share
												// times the depth. Example: masses 3 and 1 with D =
												// -0.4 give M1 = 0.3 and M2 = 0.1, so Ships[j] (mass
												// 3) moves by 0.1 along X, Y, Z and Ships[Vx] by 0.3
												// the other way.
												float M1 = (float)Ships[j].Mass;
												float M2 = (float)Ships[Vx].Mass;
												float Mu = M1 + M2;
												M1 /= (float)(Mu * dms);
												M2 /= (float)(Mu * dms);

												M1 *= -D;
												M2 *= -D;

												Ships[j].AX += X * M2;
												Ships[j].AY += Y * M2;
												Ships[j].AZ += Z * M2;

												Ships[Vx].AX -= X * M1;
												Ships[Vx].AY -= Y * M1;
												Ships[Vx].AZ -= Z * M1;

												// Each ship also gets a turn from the contact point
												// relative to its own centre, scaled by the same
												// share.
												Ships[j].ImpactRot(-X, -Y, -Z, (float)Ships[Vx].Modules[Ax].PList[o][i].X, (float)Ships[Vx].Modules[Ax].PList[o][i].Y, (float)Ships[Vx].Modules[Ax].PList[o][i].Z, (float)Ships[j].X, (float)Ships[j].Y, (float)Ships[j].Z, M2, (float)dms * 100);
												Ships[Vx].ImpactRot(X, Y, Z, (float)Ships[Vx].Modules[Ax].PList[o][i].X, (float)Ships[Vx].Modules[Ax].PList[o][i].Y, (float)Ships[Vx].Modules[Ax].PList[o][i].Z, (float)Ships[Vx].X, (float)Ships[Vx].Y, (float)Ships[Vx].Z, M1, (float)dms * 100);
											}
										}
								}
								else
								{
									for (int o = 0; o < Ships[j].Modules[n].h; o++)
										for (int i = 0; i < Ships[j].Modules[n].PList[o].Length; i++)
										{
											DimP = Ships[Vx].Modules[Ax].Collision(0, Ships[j].Modules[n].PList[o][i].X, Ships[j].Modules[n].PList[o][i].Y, Ships[j].Modules[n].PList[o][i].Z, 0);

											if (DimP[3] < 0)
											{
												float X = DimP[0];
												float Y = DimP[1];
												float Z = DimP[2];
												float D = DimP[3];

												float M1 = (float)Ships[j].Mass;
												float M2 = (float)Ships[Vx].Mass;
												float Mu = M1 + M2;
												M1 /= (float)(Mu * dms);
												M2 /= (float)(Mu * dms);

												M1 *= -D;
												M2 *= -D;

												// Signs are flipped against the branch above because
												// here the direction comes from Ships[Vx]'s module,
												// not from Ships[j]'s.
												Ships[j].AX -= X * M2;
												Ships[j].AY -= Y * M2;
												Ships[j].AZ -= Z * M2;

												Ships[Vx].AX += X * M1;
												Ships[Vx].AY += Y * M1;
												Ships[Vx].AZ += Z * M1;

												Ships[Vx].ImpactRot(-X, -Y, -Z, (float)Ships[j].Modules[n].PList[o][i].X, (float)Ships[j].Modules[n].PList[o][i].Y, (float)Ships[j].Modules[n].PList[o][i].Z, (float)Ships[Vx].X, (float)Ships[Vx].Y, (float)Ships[Vx].Z, M1, (float)dms * 100);
												Ships[j].ImpactRot(X, Y, Z, (float)Ships[j].Modules[n].PList[o][i].X, (float)Ships[j].Modules[n].PList[o][i].Y, (float)Ships[j].Modules[n].PList[o][i].Z, (float)Ships[j].X, (float)Ships[j].Y, (float)Ships[j].Z, M2, (float)dms * 100);
											}
										}
								}
							}
						}
					}
				}

				// Ships[0]'s o point is Ships[8]'s position; when the fourth value from
				// CalculateOb falls below five ExtRad of Ships[8], it is mirrored through
				// Ships[0]. Example: Ships[0] at (10,0,0) and Ships[8] at (12,0,0) give (8,0,0).
				Ships[0].oX = Ships[8].X;
				Ships[0].oY = Ships[8].Y;
				Ships[0].oZ = Ships[8].Z;

				float[] ver = Ships[0].Trn_e.CalculateOb(Ships[0].oX, Ships[0].oY, Ships[0].oZ);

				if (ver[3] < Ships[8].ExtRad * 5)
				{
					Ships[0].oX = Ships[0].X * 2 - Ships[8].X;
					Ships[0].oY = Ships[0].Y * 2 - Ships[8].Y;
					Ships[0].oZ = Ships[0].Z * 2 - Ships[8].Z;
				}

				for (int i = 1; i < this.S_Count; i++)
				{
					// Every other body takes Ships[0] as its o point, mirrored through itself when
					// the fourth value from CalculateOb is below twice Ships[0]'s ExtRad.
					int Mind = 0;

					Ships[i].oX = Ships[Mind].X;
					Ships[i].oY = Ships[Mind].Y;
					Ships[i].oZ = Ships[Mind].Z;

					float[] ver1 = Ships[i].Trn_e.CalculateOb(Ships[i].oX, Ships[i].oY, Ships[i].oZ);

					if (ver1[3] < Ships[0].ExtRad * 2)
					{
						Ships[i].oX = Ships[i].X * 2 - Ships[Mind].X;
						Ships[i].oY = Ships[i].Y * 2 - Ships[Mind].Y;
						Ships[i].oZ = Ships[i].Z * 2 - Ships[Mind].Z;
					}
				}
			}

			public void Calculate2()
			{//Приведение координат к координатам с отсчетом от корабля прорисовки
				if (ActualizeVal == 0)
				{
					for (int i = 0; i < this.S_Count; i++)
					{
						if (i != 0)
						{
							// Ships[0] is skipped here and zeroed last, because its old position
							// is subtracted from everything else.
							Ships[i].X -= Ships[0].X;
							Ships[i].Trn_e.CX -= Ships[0].X;

							Ships[i].Y -= Ships[0].Y;
							Ships[i].Trn_e.CY -= Ships[0].Y;

							Ships[i].Z -= Ships[0].Z;
							Ships[i].Trn_e.CZ -= Ships[0].Z;
						}

						// Only module 0's Aura points are shifted, and for ship 0 as well, since
						// this loop runs for each i.
						for (int j = 0; j < 1; j++)
						{
							if (Ships[i].Modules[j].Aura != null)
							{
								for (int k = 0; k < Ships[i].Modules[j].Aura.GetLength(0); k++)
								{
									for (int h = 0; h < Ships[i].Modules[j].Aura[k].GetLength(0); h++)
									{
										Ships[i].Modules[j].Aura[k][h].X -= Ships[0].X;
										Ships[i].Modules[j].Aura[k][h].Y -= Ships[0].Y;
										Ships[i].Modules[j].Aura[k][h].Z -= Ships[0].Z;
									}
								}
							}
						}
					}

					// Every slot of Aster holds an asteroid, since the array grows one slot at a
					// time.
					if (Aster != null)
					{
						// Shifts every asteroid generated so far.
						for (int i = 0; i < Aster.Length; i++)
						{
							Aster[i].X -= Ships[0].X;
							Aster[i].Trn_e.CX -= Ships[0].X;

							Aster[i].Y -= Ships[0].Y;
							Aster[i].Trn_e.CY -= Ships[0].Y;

							Aster[i].Z -= Ships[0].Z;
							Aster[i].Trn_e.CZ -= Ships[0].Z;

						}
					}

					Ships[0].X = 0;
					Ships[0].Y = 0;
					Ships[0].Z = 0;

					Ships[0].Trn_e.CX = Ships[0].X;
					Ships[0].Trn_e.CY = Ships[0].Y;
					Ships[0].Trn_e.CZ = Ships[0].Z;

					// Lpx..Lpz are now zero; the light direction comes from Ships[0]'s Trn_e.
					Lpx = Ships[0].X;
					Lpy = Ships[0].Y;
					Lpz = Ships[0].Z;
					Ldx = Ships[0].Trn_e.DAX;
					Ldy = Ships[0].Trn_e.DAY;
					Ldz = Ships[0].Trn_e.DAZ;
				}
			}
		}

}
