// Stand-in for the game Valheim (assembly_valheim): named input buttons bound to keys and gamepad buttons. Not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum InputLayout { Default, Alternative1, Alternative2 }

public enum GamepadButton { None, A, B, X, Y, LBumper, RBumper, LTrigger, RTrigger, LStick, RStick, Start, Select, DPadUp, DPadDown, DPadLeft, DPadRight }

public class ZInput
{
    public static ZInput instance;
    private static InputLayout s_layout = InputLayout.Default;
    private static bool s_gamepadActive;
    private readonly Dictionary<string, ButtonDef> m_buttons = new();
    // Stand-in only: what the player holds, and since when.
    private static readonly Dictionary<KeyCode, (int frame, float time)> s_keys = new();
    private static readonly Dictionary<GamepadButton, (int frame, float time)> s_pads = new();

    public class ButtonDef
    {
        public string m_name;
        public readonly List<KeyCode> m_keys = new();
        public readonly List<GamepadButton> m_gamepad = new();

        public string GetActionPath() => m_keys.Count > 0 ? "<Keyboard>/" + m_keys[0].ToString().ToLowerInvariant() : m_gamepad.Count > 0 ? "<Gamepad>/" + m_gamepad[0] : "";

        public void RemapTo(KeyCode key)
        {
            m_keys.Clear();
            m_keys.Add(key);
        }
    }

    public static void Initialize()
    {
        instance ??= new ZInput();
        instance.Reset();
    }

    /// <summary>The default bindings; the gamepad layout decides the gamepad's crouch button.</summary>
    public void Reset()
    {
        // Only these few buttons are bound in this stub; the game's defaults also bind attack,
        // block, the build controls and many more.
        m_buttons.Clear();
        AddButton("Use", KeyCode.E);
        AddButton("Use", GamepadButton.A);
        AddButton("AltPlace", KeyCode.LeftShift);
        AddButton("AltKeys", GamepadButton.LTrigger);
        AddButton("AutoRun", KeyCode.Q);
        AddButton("Crouch", KeyCode.LeftControl);
        AddButton("Crouch", s_layout == InputLayout.Default ? GamepadButton.LStick : GamepadButton.LBumper);
        AddButton("Inventory", KeyCode.Tab);
        AddButton("Inventory", GamepadButton.Y);
        AddButton("Jump", KeyCode.Space);
    }

    /// <summary>Loads the player's saved bindings over the defaults; none are saved here.</summary>
    public void Load() => Reset();

    public ButtonDef GetButtonDef(string name) => m_buttons.TryGetValue(name, out var def) ? def : null;

    private ButtonDef GetOrAdd(string name)
    {
        if (!m_buttons.TryGetValue(name, out var def)) m_buttons[name] = def = new ButtonDef { m_name = name };
        return def;
    }

    public ButtonDef AddButton(string name, KeyCode key)
    {
        var def = GetOrAdd(name);
        if (key != KeyCode.None && !def.m_keys.Contains(key)) def.m_keys.Add(key);
        return def;
    }

    public ButtonDef AddButton(string name, GamepadButton button)
    {
        var def = GetOrAdd(name);
        if (button != GamepadButton.None && !def.m_gamepad.Contains(button)) def.m_gamepad.Add(button);
        return def;
    }

    public void RemoveButton(string name) => m_buttons.Remove(name);

    public string GetBoundKeyString(string name)
    {
        var def = GetButtonDef(name);
        if (def == null) return "";
        if (IsGamepadActive()) return def.m_gamepad.Count > 0 ? "<sprite=\"" + def.m_gamepad[0] + "\">" : "";
        return def.m_keys.Count > 0 ? KeyName(def.m_keys[0]) : "";
    }

    private static string KeyName(KeyCode key) => key switch
    {
        KeyCode.Mouse0 => "MOUSE1", KeyCode.Mouse1 => "MOUSE2", KeyCode.Mouse2 => "MOUSE3",
        _ => key.ToString().ToUpperInvariant()
    };

    public static InputLayout InputLayout
    {
        get => s_layout;
        set
        {
            if (s_layout == value) return;
            s_layout = value;
            instance?.Reset();
        }
    }

    public static bool IsGamepadActive() => s_gamepadActive;
    public static void SetGamepadActive(bool active) => s_gamepadActive = active;

    private static IEnumerable<(int frame, float time)> Held(string name)
    {
        var def = instance?.GetButtonDef(name);
        if (def == null) return Enumerable.Empty<(int, float)>();
        return def.m_keys.Where(s_keys.ContainsKey).Select(k => s_keys[k])
            .Concat(s_gamepadActive ? def.m_gamepad.Where(s_pads.ContainsKey).Select(b => s_pads[b]) : Enumerable.Empty<(int, float)>());
    }

    public static bool GetButtonDown(string name) => Held(name).Any(h => h.frame == Time.frameCount);
    public static bool GetButton(string name) => Held(name).Any(h => h.frame <= Time.frameCount);
    public static float GetButtonPressedTimer(string name) => Held(name).Where(h => h.frame <= Time.frameCount).Select(h => Time.time - h.time).DefaultIfEmpty(0f).Max();

    // Stand-in only: a press counts from the next frame on.
    public static void PressKey(KeyCode key) => s_keys[key] = (Time.frameCount + 1, Time.time);
    public static void ReleaseKey(KeyCode key) => s_keys.Remove(key);
    public static void PressButton(GamepadButton button) => s_pads[button] = (Time.frameCount + 1, Time.time);
    public static void ReleaseButton(GamepadButton button) => s_pads.Remove(button);
    public static void ReleaseAll()
    {
        s_keys.Clear();
        s_pads.Clear();
    }
}
