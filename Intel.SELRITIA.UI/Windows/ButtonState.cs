namespace Intel.SELRITIA.UI.Windows {
/// <summary>
/// The button state.
/// </summary>
public enum ButtonState
{
    /// <summary>
    /// The none.
    /// </summary>
    None, 

    /// <summary>
    /// The left button clicked.
    /// </summary>
    LeftButtonClicked, 

    /// <summary>
    /// The right button clicked.
    /// </summary>
    RightButtonClicked,

    /// <summary>
    /// OK is the left button of a two-button message.
    /// </summary>
    OK = LeftButtonClicked,

}

}
