namespace GameStateManagement
{
    /// <summary>
    /// Helper enum describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Screen is animating in.
        /// </summary>
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

}
