/*
 * Provider subclass that only overrides ToString, returning "ironsrc".
 */
using UnityEngine;

public class AdIronSrc : AdBase
{
    public override string ToString()
    {
        return "ironsrc";
    }
}
