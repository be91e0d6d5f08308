namespace ModelSetupHistory.V1_0R24.Setup.Enums
{
    /// <summary>
    /// The way the cursors move, in the model setup of version 1.0R24.
    /// </summary>
    public enum CursorMovingMode
    {
        Back,
        Repeat
    }
}
