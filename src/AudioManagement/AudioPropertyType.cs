namespace AudioManagement
{
    // Unity specific audio properties
    public enum AudioPropertyType
    {
        /// <summary>
        /// Volume, pitch and spatial blend are the properties this set allows to be addressed.
        /// </summary>
        Volume,
        Pitch,
        SpatialBlend
    } // AudioPropertyType
} // Namespace AudioManagement
