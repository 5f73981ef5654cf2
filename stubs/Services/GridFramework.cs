// Stands in for the Grid Framework plug-in (GFGrid, GFPolarGrid, GridFramework.GridPlane).
// GFGrid itself works as a rectangular grid of cells `spacing` wide, with its origin at the
// object's position and turned with the object; GFPolarGrid is a polar grid of rings `radius`
// apart, `sectors` sectors and layers `depth` apart. Grid coordinates are cell units; world
// coordinates are the scene's.
using System;
using UnityEngine;

namespace GridFramework
{
    // The value is the axis normal to the plane.
    public enum GridPlane
    {
        YZ,
        XZ,
        XY
    }
}

public class GFGrid : MonoBehaviour
{
    public Vector3 size = new Vector3(5, 5, 5);
    public Vector3 spacing = Vector3.one;

    protected static float Round(float f) { return (float)Math.Floor(f + 0.5f); }

    protected Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
    protected Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }

    public virtual Vector3 GridToWorld(Vector3 gridPoint)
    {
        return ToWorld(Vector3.Scale(gridPoint, spacing));
    }

    protected virtual Vector3 WorldToGrid(Vector3 worldPoint)
    {
        Vector3 l = ToLocal(worldPoint);
        return new Vector3(l.x / spacing.x, l.y / spacing.y, l.z / spacing.z);
    }

    /// <summary>
    /// Moves an object's centre so the object, `scale` big, fills whole cells: along an axis where
    /// it spans an odd number of cells its centre goes to the middle of a cell, an even number to
    /// the nearest grid line.
    /// </summary>
    public virtual Vector3 AlignVector3(Vector3 pos, Vector3 scale)
    {
        Vector3 g = WorldToGrid(pos);
        for (int i = 0; i < 3; i++)
        {
            int cells = Math.Max(1, (int)Round(Math.Abs(scale[i] / spacing[i])));
            g[i] = cells % 2 == 1 ? (float)Math.Floor(g[i]) + 0.5f : Round(g[i]);
        }
        return GridToWorld(g);
    }
}

public class GFPolarGrid : GFGrid
{
    public float radius = 1;
    public int sectors = 8;
    public float depth = 1;
    public int smoothness = 5;
    public GridFramework.GridPlane gridPlane = GridFramework.GridPlane.XY;

    // Grid coordinates (rings, sectors, layers) sit in the components the plane names:
    // XY (r, s, l), XZ (r, l, s), YZ (l, s, r).
    private Vector3 Pack(float r, float s, float l)
    {
        if (gridPlane == GridFramework.GridPlane.XY) return new Vector3(r, s, l);
        if (gridPlane == GridFramework.GridPlane.XZ) return new Vector3(r, l, s);
        return new Vector3(l, s, r);
    }

    private void Unpack(Vector3 g, out float r, out float s, out float l)
    {
        if (gridPlane == GridFramework.GridPlane.XY) { r = g.x; s = g.y; l = g.z; }
        else if (gridPlane == GridFramework.GridPlane.XZ) { r = g.x; s = g.z; l = g.y; }
        else { r = g.z; s = g.y; l = g.x; }
    }

    private float SectorAngle { get { return (float)(2 * Math.PI / sectors); } }

    public override Vector3 GridToWorld(Vector3 gridPoint)
    {
        float r, s, l;
        Unpack(gridPoint, out r, out s, out l);
        float dist = r * radius, a = s * SectorAngle, h = l * depth;
        float u = dist * (float)Math.Cos(a), v = dist * (float)Math.Sin(a);
        // The polar plane's two axes take (u, v); its normal takes the height.
        Vector3 local = gridPlane == GridFramework.GridPlane.XY ? new Vector3(u, v, h)
            : gridPlane == GridFramework.GridPlane.XZ ? new Vector3(u, h, v)
            : new Vector3(h, u, v);
        return ToWorld(local);
    }

    protected override Vector3 WorldToGrid(Vector3 worldPoint)
    {
        Vector3 p = ToLocal(worldPoint);
        float u, v, h;
        if (gridPlane == GridFramework.GridPlane.XY) { u = p.x; v = p.y; h = p.z; }
        else if (gridPlane == GridFramework.GridPlane.XZ) { u = p.x; v = p.z; h = p.y; }
        else { u = p.y; v = p.z; h = p.x; }
        double a = Math.Atan2(v, u);
        if (a < 0) a += 2 * Math.PI;
        return Pack((float)Math.Sqrt(u * u + v * v) / radius, (float)(a / SectorAngle), h / depth);
    }

    /// <summary>A polar grid aligns a point to the nearest crossing of a ring, a sector line and a layer.</summary>
    public override Vector3 AlignVector3(Vector3 pos, Vector3 scale)
    {
        float r, s, l;
        Unpack(WorldToGrid(pos), out r, out s, out l);
        return GridToWorld(Pack(Round(r), Round(s) % sectors, Round(l)));
    }
}
