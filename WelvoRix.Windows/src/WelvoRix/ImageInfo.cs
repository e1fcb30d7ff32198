namespace WelvoRix
{
    /// <summary>
    /// Plain holder for a caller's display details; fields are public and unchecked.
    /// </summary>
    public class ImageInfo
    {
        /** The displayName.  */
        public string displayName;

        /** The Call type.  */
        public string callType;

        /** The Contact database ID.  */
        public string contactId;

        /** The device number.  */
        public string number;

        private static long serialVersionUID = -144174766625040264L;
    }
}
