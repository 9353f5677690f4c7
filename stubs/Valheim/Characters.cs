// Stand-in for the game Valheim (assembly_valheim): creatures, the player and what they interact with. Not the game's code.
using System.Collections.Generic;
using UnityEngine;

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
    bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

public interface Hoverable
{
    string GetHoverText();
    string GetHoverName();
}

public interface TextReceiver
{
    string GetText();
    void SetText(string text);
}

public class Character : MonoBehaviour, Hoverable
{
    public static readonly List<Character> s_characters = new();
    public string m_name = "";
    public int m_level = 1;
    public bool m_boss;
    public ZNetView m_nview;
    public Vector3 m_moveDir;
    public bool m_running;
    public bool m_teleporting;
    public bool m_dodging;
    public bool m_crouchToggled;
    public float m_health = 100f;

    public virtual void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        s_characters.Add(this);
    }

    public virtual void OnDestroy() => s_characters.Remove(this);

    public virtual bool IsDead() => m_health <= 0f;
    public virtual bool IsTeleporting() => m_teleporting;
    public bool InDodge() => m_dodging;
    public bool IsRunning() => m_running && m_moveDir != Vector3.zero;
    public Vector3 GetMoveDir() => m_moveDir;
    public void SetCrouch(bool crouch) => m_crouchToggled = crouch;
    public bool IsCrouching() => m_crouchToggled;
    public bool IsTamed() => m_nview && m_nview.GetZDO().GetBool(ZDOVars.s_tamed);
    public void SetTamed(bool tamed) => m_nview.GetZDO().Set(ZDOVars.s_tamed, tamed);
    public virtual bool IsPlayer() => false;
    public virtual string GetHoverText() => GetComponent<Tameable>() is { } tameable ? tameable.GetHoverText() : Localization.instance.Localize(m_name);
    public virtual string GetHoverName() => Localization.instance.Localize(m_name);

    public virtual void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null) { }
}

public class Humanoid : Character
{
    protected Inventory m_inventory = new("Inventory", null, 8, 4);

    public Inventory GetInventory() => m_inventory;

    /// <summary>Uses an item from the inventory on the hovered object.</summary>
    public virtual void UseItem(Inventory inventory, ItemDrop.ItemData item, bool fromInventoryGui)
    {
        var hovering = (this as Player)?.m_hovering;
        var interactable = hovering ? hovering.GetComponentInParent<Interactable>() : null;
        if (interactable != null && interactable.UseItem(this, item)) return;
        Message(MessageHud.MessageType.Center, "$msg_cantuseon");
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public static readonly List<Player> s_players = new();
    public GameObject m_hovering;
    public GameObject m_placementGhost;
    public long m_playerID = 12345;
    public string m_playerName = "Stranger";
    public Vector3 m_lookDir = Vector3.forward;
    private Vector3 m_lookFrom, m_lookTo;
    private float m_lookStart, m_lookTime;

    public override void Awake()
    {
        base.Awake();
        s_players.Add(this);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        s_players.Remove(this);
        if (m_localPlayer == this) m_localPlayer = null;
    }

    public override bool IsPlayer() => true;
    public long GetPlayerID() => m_playerID;
    public string GetPlayerName() => m_playerName;
    public Vector3 GetLookDir() => m_lookDir;

    /// <summary>Turns the view toward dir, over transitionTime seconds.</summary>
    public void SetLookDir(Vector3 dir, float transitionTime = 0f)
    {
        m_lookFrom = m_lookDir;
        m_lookTo = dir.normalized;
        m_lookStart = Time.time;
        m_lookTime = transitionTime;
        if (transitionTime <= 0f) m_lookDir = m_lookTo;
    }

    public override void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (this == m_localPlayer && MessageHud.instance) MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }

    public void Update()
    {
        if (m_lookTime > 0f)
            m_lookDir = Vector3.Lerp(m_lookFrom, m_lookTo, Mathf.Clamp01((Time.time - m_lookStart) / m_lookTime)).normalized;
        if (this != m_localPlayer) return;
        UpdateStats();
        if (!TextInput.IsVisible() && !InventoryGui.IsVisible())
        {
            if (ZInput.GetButtonDown("Use") && m_hovering) Interact(m_hovering, false, false);
            else if (ZInput.GetButton("Use") && ZInput.GetButtonPressedTimer("Use") > 0.2f && m_hovering) Interact(m_hovering, true, false);
        }
        SetControls(m_moveDir, false, false, false, false, false, false, false, ZInput.GetButton("Crouch"), false, false, false, false);
    }

    /// <summary>
    /// An empty body in this stub; the game's Player.UpdateStats does the per-frame work on the
    /// player's stats, such as stamina and health regeneration.
    /// </summary>
    public void UpdateStats() { }

    /// <summary>
    /// Only the move direction, the run flag and crouch are kept here, and attack, block, jump,
    /// auto-run and dodge are ignored, whereas the game's SetControls acts on all of them.
    /// </summary>
    public void SetControls(Vector3 movedir, bool attack, bool attackHold, bool secondaryAttack, bool secondaryAttackHold,
        bool block, bool blockHold, bool jump, bool crouch, bool run, bool autoRun, bool dodge, bool crouchHold)
    {
        m_moveDir = movedir;
        m_running = run;
        SetCrouch(crouch || crouchHold);
    }

    public void Interact(GameObject go, bool hold, bool alt)
    {
        if (InAttack() || !go) return;
        var interactable = go.GetComponentInParent<Interactable>();
        if (interactable == null) return;
        interactable.Interact(this, hold, alt);
    }

    /// <summary>
    /// Always false in this stub, so Interact is never held back by combat; the game's InAttack
    /// reports whether an attack is under way.
    /// </summary>
    public bool InAttack() => false;

    /// <summary>Builds a piece from a prefab; the builder becomes its creator.</summary>
    public GameObject PlacePiece(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var go = Instantiate(prefab, position, rotation);
        var piece = go.GetComponent<Piece>();
        if (piece) piece.SetCreator(m_playerID);
        return go;
    }
}

public class Tameable : MonoBehaviour, Interactable, Hoverable, TextReceiver
{
    public Character m_character;
    public ZNetView m_nview;

    public void Awake()
    {
        m_character = GetComponent<Character>();
        m_nview = GetComponent<ZNetView>();
    }

    public string GetHoverText()
    {
        if (!m_character.IsTamed()) return Localization.instance.Localize(m_character.m_name);
        string text = GetHoverName() + " ( $hud_tame )";
        text += "\n[<color=yellow><b>$KEY_Use</b></color>] $hud_pet";
        text += ZInput.IsGamepadActive()
            ? "\n[<color=yellow><b>$KEY_AltKeys + $KEY_Use</b></color>] $hud_rename"
            : "\n[<color=yellow><b>$KEY_AltPlace + $KEY_Use</b></color>] $hud_rename";
        return Localization.instance.Localize(text);
    }

    public string GetHoverName()
    {
        string name = GetText();
        return Localization.instance.Localize(name.Length > 0 ? name : m_character.m_name);
    }

    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (hold || !m_character.IsTamed()) return false;
        if (alt)
        {
            TextInput.instance.RequestText(this, "$hud_rename", 10);
            return true;
        }
        user.Message(MessageHud.MessageType.Center, m_character.m_name + " $hud_tamelove");
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
    public string GetText() => m_nview.GetZDO().GetString(ZDOVars.s_tamedName, "");
    public void SetText(string text) => m_nview.GetZDO().Set(ZDOVars.s_tamedName, text);
}
