namespace AlteZo
{
    /// <summary>
    /// Records an error from any thread; the main thread shows each recorded error once in the
    /// error popup.
    /// </summary>
    public static class ErrorSystem
    {
        private static readonly object locker = new object();
        private static ErrorSystemOption option;
        private static string message;

        public static void Set(ErrorSystemOption opt, string msg)
        {
            lock (locker)
            {
                option = opt;
                message = msg;
            }
        }

        /// <summary>
        /// Called every LateUpdate.
        /// </summary>
        public static void CheckShowErrorPop()
        {
            string text;
            lock (locker)
            {
                if (option == ErrorSystemOption.None)
                    return;
                text = option + ": " + message;
                option = ErrorSystemOption.None;
                message = null;
            }
            Logger.LogError(text);
            try
            {
                GamePrecedure.Instance.ShowErrorPop(text);
            }
            catch (System.Exception e)
            {
                // e.g. no splash bundle holds the popup yet; the error is in the log anyway.
                Logger.LogException(e);
            }
        }
    }
}
