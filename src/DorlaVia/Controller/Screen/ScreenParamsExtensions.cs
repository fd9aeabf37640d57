namespace DorlaVia.Controller.Screen
{
    /// <summary>
    /// Reads a screen's parameters, the list handed on by ScreenManager.ChangeScreen.
    /// </summary>
    public static class ScreenParamsExtensions
    {
        /// <summary>
        /// The first parameter of type T, or null (default) when the list holds none.
        /// </summary>
        public static T GetType<T>(this object[] list)
        {
            if (list != null)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] is T)
                    {
                        return (T) list[i];
                    }
                }
            }
            return default(T);
        }
    }
}
