namespace AudioManagement
{
    // Audio Object type either group or playlist
    public enum AudioObjectType
    {
        /// <summary>
        /// Group and Playlist are the two kinds an audio object can be.
        /// </summary>
        Group,
        Playlist
    } // AudioObject Type
} // Namespace AudioManagement
