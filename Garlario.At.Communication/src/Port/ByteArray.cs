namespace Garlario.At.Communication.Port {

    /// <summary>
    /// Just a wrapper to realize a the default constructor
    /// </summary>
    public struct ByteArray {

        #region Public Fields

        /// <summary>
        /// Stays null until assigned, because a struct default leaves reference fields empty.
        /// </summary>
        public byte[] bytes;        

        #endregion
    }
}
