namespace SelvoVel.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// The element at index taken round the array, so a short list repeats: index 5 of three
        /// elements is element 2.
        /// </summary>
        public static T GetMod<T>(this T[] array, int index)
        {
            return array[index % array.Length];
        }
    }
}
