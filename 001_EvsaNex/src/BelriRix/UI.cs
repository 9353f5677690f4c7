using BelriRix.Controls;

namespace BelriRix;

public static class UI
{
    /// <summary>A menu, the inventory, a text input or another window is open.</summary>
    public static bool IsOpen => Menu.IsVisible() || InventoryGui.IsVisible() || TextInput.IsVisible();

    public const string PromptInteract = "[<color=yellow><b>$KEY_Use</b></color>]";
    public const string PromptInteractAlt = "[<color=yellow><b>$KEY_" + InteractAltButton.Name + "</b></color>]";
    public const string PromptUseItem = "[<color=yellow><b>1-8</b></color>]";
}

public static class UIColor
{
    public const string MinorInfo = "#B0B0B0";
}
