namespace Minoza.Model
{
    /// <summary>
    /// Handles the change of the model's state (read the new state from the state machine).
    /// </summary>
    public delegate void StateChangeHandler();
}
