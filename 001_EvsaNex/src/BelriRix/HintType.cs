/*
 * Declares seven hint categories: build, combat, bow, inventory, barber, fishing and radial.
 */
namespace BelriRix;

public enum HintType
{
    Build,
    Combat,
    Bow,
    Inventory,
    Barber,
    Fishing,
    Radial
}
