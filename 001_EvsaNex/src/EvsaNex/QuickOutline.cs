using System.Linq;
using UnityEngine;

namespace EvsaNex;

/// <summary>
/// The outline of a highlighted object: an extra material on each of its renderers while visible.
/// It removes itself when its time is up, and blinks at the given rate (0 keeps it steady).
/// </summary>
[DisallowMultipleComponent]
public class QuickOutline : MonoBehaviour
{
    private static Material _outlineFill;

    private float _start;
    private float _end;
    private float _blinksPerSecond;
    public bool Visible { get; private set; }

    public static void InitMaterials()
    {
        _outlineFill = Assets.LitTransparent ? new Material(Assets.LitTransparent) { name = "OutlineFill" } : null;
    }

    /// <summary>Outlines the object for duration seconds; a second call restarts the time.</summary>
    public static QuickOutline Highlight(GameObject target, float duration, float blinksPerSecond)
    {
        var outline = target.GetComponent<QuickOutline>() ?? target.AddComponent<QuickOutline>();
        outline._start = Time.time;
        outline._end = Time.time + duration;
        outline._blinksPerSecond = blinksPerSecond;
        outline.SetVisible(true);
        return outline;
    }

    private void Update()
    {
        if (Time.time >= _end)
        {
            Destroy(this);
            return;
        }

        // Each blink is one visible and one hidden half.
        SetVisible(_blinksPerSecond <= 0f || (Time.time - _start) * _blinksPerSecond % 1f < 0.5f);
    }

    private void OnDestroy()
    {
        SetVisible(false);
    }

    private void SetVisible(bool visible)
    {
        if (Visible == visible)
            return;
        Visible = visible;
        if (!_outlineFill)
            return;
        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
            var materials = renderer.sharedMaterials.Where(m => m != _outlineFill);
            renderer.sharedMaterials = (visible ? materials.Append(_outlineFill) : materials).ToArray();
        }
    }
}
