namespace Uniject.Impl
{
    public static class RectExtensions
    {
        /// <summary>
        /// Same x, y, width and height; y still counts from the top.
        /// </summary>
        public static UnityEngine.Rect ToUnityRect(this QuaviTix.Rect rect)
        {
            return new UnityEngine.Rect((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
        }
    }
}
