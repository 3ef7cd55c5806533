/*
 * Decides whether a patrol waypoint may be placed at a position by running a fixed list of rule
 * functions in order and rejecting at the first that fails. The rules require the position to be
 * inside tile bounds, not on a tile flagged NoPath, not on an existing waypoint of the patroller,
 * and above ground within reach. These rules check only the target waypoint's position.
 */
using Rotorz.Tile;
using System.Collections.Generic;
using UnityEngine;

public static class PatrolWaypointValidator
{
    private const float WaypointValidationRange = 0.9F;

    private static readonly List<System.Func<Patroller, PatrolWaypoint, PatrolWaypoint, bool>> rules;

    static PatrolWaypointValidator()
    {
        rules = new List<System.Func<Patroller, PatrolWaypoint, PatrolWaypoint, bool>>();
        rules.Add(IsInBounds);
        rules.Add(IsInEmptyTile);
        rules.Add(IsNotOnWaypoint);
        rules.Add(IsGrounded);
    }

    public static bool Validate(Patroller patroller, PatrolWaypoint from, PatrolWaypoint to)
    {
        for(var i = 0; i < rules.Count; i++)
        {
            if(rules[i](patroller, from, to) == false)
                return false;
        }

        return true;
    }

    private static bool IsInBounds(Patroller patroller, PatrolWaypoint from, PatrolWaypoint to)
    {
        return TilesDetection.IsInBounds(to.Position);
    }

    private static bool IsNotOnWaypoint(Patroller patroller, PatrolWaypoint from, PatrolWaypoint to)
    {
        return !patroller.IsWaypointAtPosition(to.Position);
    }

    private static bool IsInEmptyTile(Patroller patroller, PatrolWaypoint from, PatrolWaypoint to)
    {
        var tile = TilesDetection.GetTile(to.Position);

        // Valid if there is no tile or 
        // tile is empty or don't have NoPath flag
        return tile == null || tile.Empty || !tile.GetUserFlag(Tile.UserFlag.NoPath);
    }

    private static bool IsGrounded(Patroller patroller, PatrolWaypoint from, PatrolWaypoint to)
    {
        // Ground must lie within 0.9 units straight down from the position, on one of the ground
        // layers from PatrolEditorSettings; a hit shows up as a non-null transform.
        var down = Physics2D.Raycast(to.Position, Vector2.down, WaypointValidationRange, ComponentSingleton<PatrolEditorSettings>.Instance.GroundLayers);
        return down.transform != null;
    }
}
