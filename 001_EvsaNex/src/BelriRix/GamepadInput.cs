namespace BelriRix;

/// <summary>
/// The gamepad buttons a setting can name.
/// </summary>
public enum GamepadInput
{
    None,
    A,
    B,
    X,
    Y,
    LBumper,
    RBumper,
    LTrigger,
    RTrigger,
    LStick,
    RStick,
    Start,
    Select,
    DPadUp,
    DPadDown,
    DPadLeft,
    DPadRight
}
