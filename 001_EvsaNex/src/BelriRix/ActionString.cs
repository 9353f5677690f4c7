using System;
using UnityEngine;

namespace BelriRix;

/// <summary>
/// A named game input button. Its name is what ZInput's button queries take.
/// </summary>
public class ActionString
{
    public readonly string Name;

    public ActionString(string name)
    {
        Name = name;
    }

    public void AddButton(KeyCode key) => ZInput.instance.AddButton(Name, key);

    public void AddButton(GamepadInput button) =>
        ZInput.instance.AddButton(Name, Enum.Parse<GamepadButton>(button.ToString()));

    public void RemoveButtons() => ZInput.instance.RemoveButton(Name);

    public static implicit operator string(ActionString action) => action.Name;

    public override string ToString() => Name;
}
