/*
 * Blends two colors, each given as a packed ARGB integer, into a System.Drawing Color, weighting
 * the first by p1 and the second by 1 - p1. SumColF mixes the channels directly, while SumColT
 * first scales the second color's RGB so that its channel sum matches the first color's. Each
 * channel is clamped to 0..255, and a NaN weight returns Black.
 */
using System;
using System.Drawing;

namespace SpaceExplorer
{
    class ColorOp
    {
        //Soma duas cores preservando o valor relativo de cada uma em relação a Soma dos valores dos componentes das cores
        public Color SumColF(int Color, int Col2, float p1)
        {
            if (!Single.IsNaN(p1))
            {
                Color A, B;
                float p2;
                int N1, N2, N3, N4;
                A = System.Drawing.Color.FromArgb(Color);
                B = System.Drawing.Color.FromArgb(Col2);
                // Worked example: p1 = 0.25 gives p2 = 0.75, so red channels of 200 and 100 blend
                // to 200*0.25 + 100*0.75 = 125.
                p2 = 1 - p1;
                // The cast truncates toward zero, so 125.9 becomes 125.
                N1 = (int)(A.A * p1 + B.A * p2);
                N2 = (int)(A.R * p1 + B.R * p2);
                N3 = (int)(A.G * p1 + B.G * p2);
                N4 = (int)(A.B * p1 + B.B * p2);
                // Clamping is needed because a p1 outside 0..1 makes one weight negative or larger
                // than 1.
                if (N1 > 255) N1 = 255;
                if (N2 > 255) N2 = 255;
                if (N3 > 255) N3 = 255;
                if (N4 > 255) N4 = 255;
                if (N1 < 0) N1 = 0;
                if (N2 < 0) N2 = 0;
                if (N3 < 0) N3 = 0;
                if (N4 < 0) N4 = 0;
                return System.Drawing.Color.FromArgb((N1), (N2), (N3), (N4));
            }
            else
            {
                return System.Drawing.Color.Black;
            }
        }
        //Soma duas cores preservando o matix entre as cores (proporção de cada componente) entre as cores
        public Color SumColT(int Color, int Cols, float p1)
        {
            if (!Single.IsNaN(p1))
            {
                Color A, B;
                float p2, Mul, Mul2, AMul;
                int N1, N2, N3, N4;
                A = System.Drawing.Color.FromArgb(Color);
                B = System.Drawing.Color.FromArgb(Cols);
                p2 = 1 - p1;
                Mul = A.R + A.G + A.B;
                Mul2 = B.R + B.G + B.B;
                // Guards the division below: when the second color's RGB sum is zero, the method
                // returns Black.
                if (Mul2 > 0)
                {
                    // Worked example: if the first color's RGB sum is 300 and the second's is 600,
                    // AMul is 0.5, so a second-color red of 200 counts as 100.
                    AMul = Mul / Mul2;
                    // Alpha is blended without AMul.
                    N1 = (int)(A.A * p1 + B.A * p2);
                    N2 = (int)(A.R * p1 + B.R * AMul * p2);
                    N3 = (int)(A.G * p1 + B.G * AMul * p2);
                    N4 = (int)(A.B * p1 + B.B * AMul * p2);
                    // p1 above 1 makes p2 negative, so every channel is clamped to 0..255.
                    if (N1 > 255) N1 = 255;
                    if (N2 > 255) N2 = 255;
                    if (N3 > 255) N3 = 255;
                    if (N4 > 255) N4 = 255;
                    if (N1 < 0) N1 = 0;
                    if (N2 < 0) N2 = 0;
                    if (N3 < 0) N3 = 0;
                    if (N4 < 0) N4 = 0;
                    return System.Drawing.Color.FromArgb((N1), (N2), (N3), (N4));
                }
                else
                {
                    return System.Drawing.Color.Black;
                }
            }
            else
            {
                return System.Drawing.Color.Black;
            }
        }
    }
}
