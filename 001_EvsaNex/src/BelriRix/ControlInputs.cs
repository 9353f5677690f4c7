using BelriRix.Controls;

namespace BelriRix;

/// <summary>
/// Input buttons shared by the plug-in's features.
/// </summary>
public static class ControlInputs
{
    public static readonly ActionString InteractAlt = new(InteractAltButton.Name);

    /// <summary>Left trigger; the Alternative1 layout swaps it with the left bumper.</summary>
    public const GamepadInput TriggerSwappedL = GamepadInput.LTrigger;
    public const GamepadInput BumperSwappedL = GamepadInput.LBumper;
}
