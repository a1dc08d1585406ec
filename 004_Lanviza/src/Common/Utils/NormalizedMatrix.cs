/*
 * Splits a WPF matrix into translation, rotation, uniform scale and a flip flag, then rebuilds a
 * matrix from only those parts, so skew or unequal axis scaling is dropped. Scale is the length of
 * the transformed x axis, and Rotation is that axis's angle in degrees from the x axis.
 */
using System.Windows;
using System.Windows.Media;

namespace Lanviza.Common.Utils
{
    public struct NormalizedMatrix
    {
        public NormalizedMatrix(Matrix matrix) : this()
        {
            // Transforming vectors ignores translation, so tx and ty reflect only the linear part.
            Point center = matrix.Transform(new Point(0, 0));
            Vector dx = new Vector(1.0, 0.0);
            Vector dy = new Vector(0.0, 1.0);
            Vector tx = matrix.Transform(dx);
            Vector ty = matrix.Transform(dy);

            X = center.X;
            Y = center.Y;
            Rotation = Vector.AngleBetween(dx, tx);
            Scale = tx.Length;

            // Compute flip
            Flip = (Vector.AngleBetween(tx, ty) < 0);

            // Compute normalized matrix
            matrix = Matrix.Identity;
            // The rebuild appends scale, then rotation, then translation, with a flip expressed as
            // a negative y scale. An identity matrix turns the x axis to the y axis by +90 degrees
            // and a mirror reverses that turn, which is why a negative angle marks a flip.
            matrix.Scale(Scale, Flip ? -Scale : Scale);
            matrix.Rotate(Rotation);
            matrix.Translate(X, Y);
            Matrix = matrix;
        }

        public Matrix Matrix { get; }
        public double X { get; }
        public double Y { get; }
        public double Scale { get; }
        public bool Flip { get; }
        public double Rotation { get; }
    }
}
