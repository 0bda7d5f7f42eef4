/*
 * Builds a mesh of points around a center, shaped as a superellipsoid whose roundness is set by c
 * and whose radii are RadiX, RadiY and RadiZ, and works out normals and colors for it. Initialize
 * lays out rows of square rings from one pole to the other, oriented by the axes in Trn.
 * HiperRadius then moves each point along its line to the center until it lies on the surface that
 * Collision measures. Once every point exists, Initialize joins neighbouring rows into triangles
 * and passes each triangle's normal from GenerateNormals to its three vertices. AtmDist repeats
 * Collision's distance for any point, and ProdVect and GenerateColors are shading helpers.
 */
using System;
namespace SpaceExplorer {
	internal class ModuleAster {
		/// <summary>
		/// h is the number of rows Initialize builds. X, Y, Z is the center that every point is
		/// offset from and that Collision measures toward.
		/// </summary>
		public int h = 3; public double X = 0, Y = 0, Z = 0;
		public bool Relief = true; public object Ship;
		public Axis Trn = new Axis(); public DataList DtLi = new DataList();
		/// <summary>
		/// c is the exponent of the norm in Collision and AtmDist: 2 gives an ellipsoid, and larger
		/// values give a boxier shape. Initialize also uses it to orient the rings.
		/// </summary>
		public int rh; public float c;
		public double RX, RY, RZ;
		public double maxR, minR;
		/// <summary>
		/// Initialize and Collision use RadiX and RadiY only as ratios to RadiZ.
		/// </summary>
		public double RadiX, RadiY, RadiZ;
		/// <summary>
		/// Jagged array of rows. Row i holds 4·d points, walked once around the four sides of a
		/// square.
		/// </summary>
		public Point3D[][] PList;
		/// <summary>
		/// Reads h, X, Y, Z, c, the radii and Trn, so these must be set before the call. PList is
		/// rebuilt from scratch.
		/// </summary>
		public void Initialize(int ActualizeVal, double dx, double dy, double dz, double dax, double day, double daz){
			Random rnd=new Random();
			// For this.h of 5 the half-count is (int)(2.5 - 0.5) = 2, so r runs -2..2, d is 1, 1,
			// 2, 1, 1 and the rows hold 4, 4, 8, 4, 4 points.
			int d, f, h = (int)(this.h / 2.0f - 0.5f);
			int i, j, k;
			float p = 0, q = 0;
			double r;
			double Rx, Ry, Rz, PP;
			int l, m;
			int N1, N2, N3, N4;
			Point3D A, B, C;
			int g;
			Point3D O, S, N;
			if(h == 0)h = 1;
			PList = new Point3D[this.h][];
			for(i = 0; i < this.h; i++){
				// r runs from -h to +h across the rows. r /= h below divides it by h, so it runs
				// from -1 at one pole to +1 at the other.
				r = i - h;
				// The number of points per square side grows toward the middle row. The poles
				// would get 0, and an even row count leaves one row past the pole at -1, so both
				// are forced to 1 and such a row holds 4 points.
				d = (int)(h - Math.Abs(r));
				if(d <= 0)d = 1;
				r /= h;
				f = d * 4;
				if(f == 0)f = 1;
				PList[i] = new Point3D[f];
				for(j = 0; j < 4; j++){
					for(k = 0; k < d; k++){
						l = j * d + k;
						// PP is 1 on the middle row and 0 at r = ±1, so a pole row's 4 points
						// collapse onto one spot on the first axis before HiperRadius moves them.
						PP = 1 - Math.Abs(r);
						Rx = r;
						// Each side j starts at its own corner and steps by 2/d, so the 4·d points
						// go once around the ring with no corner repeated.
						if(j == 0){p = 1.0f; q = (-1.0f + 2.0f * ((float)k / (float)d));}
						if(j == 1){p = (1.0f - 2.0f * ((float)k / (float)d)); q = 1.0f;}
						if(j == 2){p = -1.0f; q = (1.0f - 2.0f * ((float)k / (float)d));}
						if(j == 3){p = (-1.0f + 2.0f * ((float)k / (float)d)); q = -1.0f;}
						// Above 2 the ring is an axis-aligned square. Otherwise it is turned 45
						// degrees: j = 0, k = 0 gives p = 1, q = -1, so Ry = 1.414·PP and Rz = 0,
						// which puts the corner on an axis.
						if(c > 2){
							Ry = p * PP;
							Rz = q * PP;
						}
						else{
							Ry = p * 0.7071 * PP - q * 0.7071 * PP;
							Rz = p * 0.7071 * PP + q * 0.7071 * PP;
						}
						// Collision divides OD[0] and OD[1] by these same ratios.
						Rx = Rx * (RadiX / RadiZ);
						Ry = Ry * (RadiY / RadiZ);
						// The constructor gets a random integer 0–9. The position is the center
						// plus Rx, Ry and Rz along Trn's DA, DB and DC components.
						PList[i][l] = new Point3D((int)(rnd.NextDouble() * 10));
						PList[i][l].X = X + Trn.DAX * Rx + Trn.DBX * Ry + Trn.DCX * Rz;
						PList[i][l].Y = Y + Trn.DAY * Rx + Trn.DBY * Ry + Trn.DCY * Rz;
						PList[i][l].Z = Z + Trn.DAZ * Rx + Trn.DBZ * Ry + Trn.DCZ * Rz;
						// This must come after placement, because HiperRadius reads the point back
						// from PList to move it.
						HiperRadius(i, l, Rx, Ry, Rz);
						PList[i][l].ShadowColorOriginal = System.Drawing.Color.FromArgb(255, 0, 0, 0).ToArgb();
					}
				}
			}
			// Recomputes the half-count. The upper loop joins rows 0..h-1 each to the row below,
			// and the lower loop joins rows h+1 onward each to the row above, so the middle row h
			// is reached from both sides.
			h = (int)((double)(this.h / 2.0f) - 0.5f);
			if(h == 0)h = 1;
			for(i = 0; i < h; i++){
				r = i - h;
				d = (int)(h - Math.Abs(r));
				// Only the pole row has d == 0. It fans four triangles from its first point to
				// consecutive points of the next row, with index 4 wrapping to 0. The pole row's
				// other three points get no normal here.
				if(d == 0){
					k = 0;
					N2 = i + 1;
					for(l = 0; l < 4; l++){
						k = l;
						m = k + 1;
						if(m == 4)m = 0;
						A = PList[i][0];
						B = PList[N2][k];
						C = PList[N2][m];
						Vector nrml = GenerateNormals(A.X, A.Y, A.Z, B.X, B.Y, B.Z, C.X, C.Y, C.Z);
						PList[i][0].Vect(nrml); PList[N2][k].Vect(nrml); PList[N2][m].Vect(nrml);
					}
				}
				else{
					for(l = 0; l < 4; l++){
						for(g = 0; g < d; g++){
							// Toward the middle, the next row has d + 1 points per side, so side l
							// starts at l·d here and at l·(d + 1) there. The g == 0 triangle
							// covers the extra corner point of the wider row.
							if(g == 0){
								k = l * d + g;
								N1 = l * (d + 1) + g;
								N2 = i + 1;
								m = k + 1;
								N3 = N1 + 1;
								if(m == PList[i].Length)m = 0;
								if(N3 == PList[N2].Length)N3 = 0;
								O = PList[i][k];
								S = PList[N2][N1];
								N = PList[N2][N3];
								Vector nrm = GenerateNormals(O.X, O.Y, O.Z, S.X, S.Y, S.Z, N.X, N.Y, N.Z);
								PList[i][k].Vect(nrm); PList[N2][N1].Vect(nrm); PList[N2][N3].Vect(nrm);
							}
							// Each step adds two triangles, (k, N3, m) and (m, N3, N4). Wrapping
							// closes the last side onto the first. For this.h of 5, row 1, l = 3:
							// m = 4 becomes 0, N3 = 7, and N4 = 8 becomes 0.
							k = l * d + g;
							N1 = l * (d + 1) + g;
							N2 = i + 1;
							m = k + 1;
							N3 = N1 + 1;
							N4 = N3 + 1;
							if(m == PList[i].Length)m = 0;
							if(N3 == PList[N2].Length)N3 = 0;
							if(N4 >= PList[N2].Length)N4 -= PList[N2].Length;
							A = PList[i][k];
							B = PList[N2][N3];
							C = PList[i][m];
							Vector norma1 = GenerateNormals(A.X, A.Y, A.Z, B.X, B.Y, B.Z, C.X, C.Y, C.Z);
							PList[i][k].Vect(norma1); PList[N2][N3].Vect(norma1); PList[i][m].Vect(norma1);
							A = PList[i][m];
							B = PList[N2][N3];
							C = PList[N2][N4];
							Vector norma2 = GenerateNormals(A.X, A.Y, A.Z, B.X, B.Y, B.Z, C.X, C.Y, C.Z);
							PList[i][m].Vect(norma2); PList[N2][N3].Vect(norma2); PList[N2][N4].Vect(norma2);
						}
					}
				}
			}
			// Mirrors the upper loop, but the last two vertices are passed in swapped order. This
			// reverses the winding, because the wider neighbour row now lies on the other side.
			for(i = h + 1; i < this.h; i++){
				r = i - h;
				d = (int)(h - Math.Abs(r));
				if(d == 0){
					k = 0;
					N2 = i - 1;
					for(l = 0; l < 4; l++){
						k = l;
						m = k + 1;
						if(m == 4)m = 0;
						A = PList[i][0];
						B = PList[N2][k];
						C = PList[N2][m];
						Vector norma = GenerateNormals(A.X, A.Y, A.Z, C.X, C.Y, C.Z, B.X, B.Y, B.Z);
						PList[i][0].Vect(norma); PList[N2][k].Vect(norma); PList[N2][m].Vect(norma);
					}
				}
				else{
					for(l = 0; l < 4; l++){
						for(g = 0; g < d; g++){
							if(g == 0){
								k = l * d + g;
								N1 = l * (d + 1) + g;
								N2 = i - 1;
								m = k + 1;
								N3 = N1 + 1;
								if(m == PList[i].Length)m = 0;
								if(N3 == PList[N2].Length)N3 = 0;
								O = PList[i][k];
								S = PList[N2][N1];
								N = PList[N2][N3];
								Vector norm1 = GenerateNormals(O.X, O.Y, O.Z, N.X, N.Y, N.Z, S.X, S.Y, S.Z);
								PList[i][k].Vect(norm1); PList[N2][N1].Vect(norm1); PList[N2][N3].Vect(norm1);
							}
							k = l * d + g;
							N1 = l * (d + 1) + g;
							N2 = i - 1;
							m = k + 1;
							N3 = N1 + 1;
							N4 = N3 + 1;
							if(m == PList[i].Length)m = 0;
							if(N3 == PList[N2].Length)N3 = 0;
							if(N4 >= PList[N2].Length)N4 -= PList[N2].Length;
							A = PList[i][k];
							B = PList[N2][N3];
							C = PList[i][m];
							Vector norm2 = GenerateNormals(A.X, A.Y, A.Z, C.X, C.Y, C.Z, B.X, B.Y, B.Z);
							PList[i][k].Vect(norm2); PList[N2][N3].Vect(norm2); PList[i][m].Vect(norm2);
							A = PList[i][m];
							B = PList[N2][N3];
							C = PList[N2][N4];
							Vector norm3 = GenerateNormals(A.X, A.Y, A.Z, C.X, C.Y, C.Z, B.X, B.Y, B.Z);
							PList[i][m].Vect(norm3); PList[N2][N3].Vect(norm3); PList[N2][N4].Vect(norm3);
						}
					}
				}
			}
			// Runs after every point has its final Color, copying it into Color_Orig.
			for(d = 0; d< PList.GetLength(0); d++){
				for(f = 0; f < PList[d].GetLength(0); f++){
					PList[d][f].Color_Orig = PList[d][f].Color;
				}
			}
		}
		public void HiperRadius(int i, int i2, double rx, double ry, double rz){
			double P;
			float[] Crd = Collision(PList[i][i2].X, PList[i][i2].Y, PList[i][i2].Z);
			P = Crd[4];
			PList[i][i2].Color = System.Drawing.Color.FromArgb(255, 255, 255).ToArgb();
			// Crd[0..2] is the unit direction from the point to the center and Crd[3] is
			// Collision's distance, so a positive value pulls the point in and a negative one
			// pushes it out. A point exactly at the center gets all zeros and stays put.
			PList[i][i2].X = PList[i][i2].X + (Crd[3] * Crd[0]);
			PList[i][i2].Y = PList[i][i2].Y + (Crd[3] * Crd[1]);
			PList[i][i2].Z = PList[i][i2].Z + (Crd[3] * Crd[2]);
			// Stores Trn's projected coordinates for the moved point.
			double[] TrCd = Trn.CalculateOb_Pr(PList[i][i2].X, PList[i][i2].Y, PList[i][i2].Z);
			PList[i][i2].PrX = TrCd[0]; PList[i][i2].PrY = TrCd[1]; PList[i][i2].PrZ = TrCd[2];
		}
		/// <summary>
		/// Returns the unit direction to the center in [0..2], the distance in [3], and 0 in [4].
		/// When the point is at the center, all five values are 0.
		/// </summary>
		public float[] Collision(double oX, double oY, double oZ){
			float[] CrdX = new float[5];
			CrdX[0] = (float)(X - oX); CrdX[1] = (float)(Y - oY); CrdX[2] = (float)(Z - oZ);
			float Chis = (float)Math.Sqrt((double)((CrdX[0] * CrdX[0]) + (CrdX[1] * CrdX[1]) + (CrdX[2] * CrdX[2])));
			float Dalnost, dx, dy, dz, SV;
			float[] OD = new float[4];
			if(Chis > 0){
				CrdX[0] = CrdX[0] / Chis;
				CrdX[1] = CrdX[1] / Chis;
				CrdX[2] = CrdX[2] / Chis;
				OD = Trn.CalculateOb(oX, oY, oZ);
				dx = OD[0]; dy = OD[1]; dz = OD[2];
				OD[0] = OD[0] / (float)(RadiX / RadiZ);
				OD[1] = OD[1] / (float)(RadiY / RadiZ);
				// Dalnost is the c-norm. For c = 4, radii all 5 and OD (1, 1, 0), it is 2^0.25 ≈
				// 1.189, which gives (4.20, 4.20, 0) and a surface length of about 5.95, where c =
				// 2 would give 5.
				Dalnost = (float)Math.Pow((Math.Pow((float)Math.Abs(OD[0]), c) + Math.Pow((float)Math.Abs(OD[1]), c) + Math.Pow((float)Math.Abs(OD[2]), c)), (1.0f / c));
				// This guard keeps an all-zero OD from dividing by zero. The later Chis guard
				// covers the same case.
				if(Dalnost == 0)Dalnost = 1;
				OD[0] = OD[0] / Dalnost;
				OD[1] = OD[1] / Dalnost;
				OD[2] = OD[2] / Dalnost;
				// SV is 0, so the radii are used unchanged.
				SV = 0;
				OD[0] *= (float)(RadiX + SV);
				OD[1] *= (float)(RadiY + SV);
				OD[2] *= (float)(RadiZ + SV);
				Chis = (float)Math.Sqrt((double)((OD[0] * OD[0]) + (OD[1] * OD[1]) + (OD[2] * OD[2])));
				if(Chis == 0)Chis = 1;
				// OD[3] minus the surface length along this direction.
				CrdX[3] = OD[3] - Chis;
				CrdX[4] = SV;
			}
			return CrdX;
		}
		/// <summary>
		/// Computes the same distance as Collision, OD[3] minus the surface length, but returns
		/// only that number. It returns 0 when the point is at the center.
		/// </summary>
		public double AtmDist(double oX, double oY, double oZ){
			float[] CrdX = new float[6];
			float AD = 0;
			CrdX[0] = (float)(X - oX); CrdX[1] = (float)(Y - oY); CrdX[2] = (float)(Z - oZ);
			float Chis = (float)Math.Sqrt((double)((CrdX[0] * CrdX[0]) + (CrdX[1] * CrdX[1]) + (CrdX[2] * CrdX[2])));
			float Dalnost, dx, dy, dz, SV;
			float[] OD = new float[4];
			if(Chis > 0){
				CrdX[0] = CrdX[0] / Chis;
				CrdX[1] = CrdX[1] / Chis;
				CrdX[2] = CrdX[2] / Chis;
				OD = Trn.CalculateOb(oX, oY, oZ);
				dx = OD[0]; dy = OD[1]; dz = OD[2];
				OD[0] = OD[0] / (float)(RadiX / RadiZ);
				OD[1] = OD[1] / (float)(RadiY / RadiZ);
				Dalnost = (float)Math.Pow((Math.Pow((float)Math.Abs(OD[0]), c) + Math.Pow((float)Math.Abs(OD[1]), c) + Math.Pow((float)Math.Abs(OD[2]), c)), (1.0f / c));
				if(Dalnost == 0)Dalnost = 1;
				OD[0] = OD[0] / Dalnost;
				OD[1] = OD[1] / Dalnost;
				OD[2] = OD[2] / Dalnost;
				SV = 0;
				OD[0] *= (float)(RadiX + SV);
				OD[1] *= (float)(RadiY + SV);
				OD[2] *= (float)(RadiZ + SV);
				Chis = (float)Math.Sqrt((double)((OD[0] * OD[0]) + (OD[1] * OD[1]) + (OD[2] * OD[2])));
				if(Chis == 0)Chis = 1;
				AD = OD[3] - Chis;
			}
			return AD;
		}
		/// <summary>
		/// Returns the unit normal of (P1-P2) × (P1-P3), so swapping the last two points flips its
		/// sign.
		/// </summary>
		public Vector GenerateNormals(double X1, double Y1, double Z1, double X2, double Y2, double Z2, double X3, double Y3, double Z3){
			float AX, AY, AZ, DL;
			Vector Vector1 = new Vector();
			Vector Vector2 = new Vector();
			Vector NormalVector = new Vector();
			Vector1.dX=(float)(X1-X2);
			Vector1.dY=(float)(Y1-Y2);
			Vector1.dZ=(float)(Z1-Z2);
			Vector2.dX=(float)(X1-X3);
			Vector2.dY=(float)(Y1-Y3);
			Vector2.dZ=(float)(Z1-Z3);
			AX=(float)(Vector1.dY*Vector2.dZ-Vector1.dZ*Vector2.dY);
			AY=(float)(Vector1.dZ*Vector2.dX-Vector1.dX*Vector2.dZ);
			AZ=(float)(Vector1.dX*Vector2.dY-Vector1.dY*Vector2.dX);
			// A degenerate triangle gives DL 0, and then every component is NaN.
			DL=System.Convert.ToSingle(Math.Sqrt((double)((AX*AX)+(AY*AY)+(AZ*AZ))));
			AX=AX/DL;
			AY=AY/DL;
			AZ=AZ/DL;
			NormalVector.dX=AX;
			NormalVector.dY=AY;
			NormalVector.dZ=AZ;
			return NormalVector;
		}
		/// <summary>
		/// Returns |cos| of the angle between the triangle's unit normal and the unit vector from
		/// (px, py, pz) to the centroid, raised to the fifth power. The absolute value makes
		/// winding irrelevant.
		/// </summary>
		public double ProdVect(double X1, double Y1, double Z1, double X2, double Y2, double Z2, double X3, double Y3, double Z3, double px, double py, double pz){
			float AX, AY, AZ, DL;
			Vector Vector1 = new Vector();
			Vector Vector2 = new Vector();
			Vector NormalVector = new Vector();
			Vector Differnc = new Vector();
			double CosA;
			if(!double.IsNaN(X1) & !double.IsNaN(Y1) & !double.IsNaN(Z1) & !double.IsNaN(X2) & !double.IsNaN(Y2) & !double.IsNaN(Z2) & !double.IsNaN(X3) & !double.IsNaN(Y3) & !double.IsNaN(Z3)){
				Vector1.dX=(float)(X1-X2);
				Vector1.dY=(float)(Y1-Y2);
				Vector1.dZ=(float)(Z1-Z2);
				Vector2.dX=(float)(X1-X3);
				Vector2.dY=(float)(Y1-Y3);
				Vector2.dZ=(float)(Z1-Z3);
				Differnc.dX=(float)((X1+X2+X3)/3.0-px);
				Differnc.dY=(float)((Y1+Y2+Y3)/3.0-py);
				Differnc.dZ=(float)((Z1+Z2+Z3)/3.0-pz);
				AX=(float)(Vector1.dY*Vector2.dZ-Vector1.dZ*Vector2.dY);
				AY=(float)(Vector1.dZ*Vector2.dX-Vector1.dX*Vector2.dZ);
				AZ=(float)(Vector1.dX*Vector2.dY-Vector1.dY*Vector2.dX);
				DL=System.Convert.ToSingle(Math.Sqrt((double)(AX*AX+AY*AY+AZ*AZ)));
				AX=AX/DL;
				AY=AY/DL;
				AZ=AZ/DL;
				NormalVector.dX=AX;
				NormalVector.dY=AY;
				NormalVector.dZ=AZ;
				DL=System.Convert.ToSingle(Math.Sqrt((double)(Differnc.dX*Differnc.dX+Differnc.dY*Differnc.dY+Differnc.dZ*Differnc.dZ)));
				Differnc.dX=Differnc.dX/DL;
				Differnc.dY=Differnc.dY/DL;
				Differnc.dZ=Differnc.dZ/DL;
				// Face-on gives 1. At 60 degrees, 0.5^5 = 0.03125, so only near-facing triangles
				// get a strong result.
				CosA=Math.Abs((NormalVector.dX*Differnc.dX)+(NormalVector.dY*Differnc.dY)+(NormalVector.dZ*Differnc.dZ));
				if(double.IsNaN(CosA))CosA=0;
				CosA=Math.Pow(CosA, 5);
			}
			else CosA=1;
			return CosA;
		}
		/// <summary>
		/// Averages each ARGB channel of three packed colors, truncating. Red values 255, 0, 0 give
		/// 85.
		/// </summary>
		public int GenerateColors(int c1, int c2, int c3){
			System.Drawing.Color Col1 = System.Drawing.Color.FromArgb(c1);
			System.Drawing.Color Col2 = System.Drawing.Color.FromArgb(c2);
			System.Drawing.Color Col3 = System.Drawing.Color.FromArgb(c3);
			return System.Drawing.Color.FromArgb((Col1.A + Col2.A + Col3.A)/3,(Col1.R + Col2.R + Col3.R)/3,(Col1.G + Col2.G + Col3.G)/3,(Col1.B + Col2.B + Col3.B)/3).ToArgb();
		}
	}
}
