namespace AudioManagement
{
    // Audio Parameter type which holds enum, bool, and float values
    public enum AudioParameterType
    {
        /// <summary>
        /// None marks a parameter that carries no value of the three kinds below.
        /// </summary>
        None,
        aEnum,
        aBool,
        aFloat
    } // AudioParameterType
} // Namespace AudioManagement
