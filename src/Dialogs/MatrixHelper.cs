using SkiaSharp;

namespace Dialogs
{
    /// <summary>
    /// Matrix steps applied after the existing matrix: the result first does what the given
    /// matrix did, then the new step.
    /// </summary>
    internal static class MatrixHelper
    {
        public static SKMatrix Translate(SKMatrix matrix, float dx, float dy)
        {
            return matrix.PostConcat(SKMatrix.CreateTranslation(dx, dy));
        }

        public static SKMatrix Scale(SKMatrix matrix, float scaleX, float scaleY)
        {
            return matrix.PostConcat(SKMatrix.CreateScale(scaleX, scaleY));
        }

        public static SKMatrix Scale(SKMatrix matrix, float scaleX, float scaleY, float pivotX, float pivotY)
        {
            return matrix.PostConcat(SKMatrix.CreateScale(scaleX, scaleY, pivotX, pivotY));
        }

        public static SKMatrix Rotate(SKMatrix matrix, float degrees, float pivotX, float pivotY)
        {
            return matrix.PostConcat(SKMatrix.CreateRotationDegrees(degrees, pivotX, pivotY));
        }

        /// <summary>
        /// SKMatrix is a value type, so the copy is the matrix itself taken by value.
        /// </summary>
        public static SKMatrix Copy(SKMatrix matrix)
        {
            SKMatrix copy = matrix;
            return copy;
        }
    }
}
