/*
 * Shared geometry and physics helpers whose plane depends on FlipManager.flipped, with movement on
 * the X–Z plane normally and on the X–Y plane when flipped. CollisionInfo carries raycast results
 * out of CheckForCollision.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public enum ObjectType
{
    Stationary,
    Movable,
    Destroyable,
    FallDoor
};

public static class Utils
{
    //Calculates distance between two points based on movement plane
    public static float Distance2D(Vector3 start, Vector3 end)
    {
        // For example, unflipped, going from (0,7,0) to (3,9,4) gives sqrt(9+16)=5, and the height
        // difference of 2 is ignored.
        if (FlipManager.flipped) return Mathf.Sqrt(Mathf.Pow(start.x - end.x, 2) + Mathf.Pow(start.y - end.y, 2));
        else return Mathf.Sqrt(Mathf.Pow(start.x - end.x, 2) + Mathf.Pow(start.z - end.z, 2));
    }

    //Calculates direction vector between two points
    public static Vector3 Direction(Vector3 start, Vector3 end)
    {
        // This equals (end - start).normalized, which is a zero vector when the points coincide.
        return -(start - end).normalized;
    }

    //Calculates direction between two points based on movement plane
    public static Vector3 Direction2D(Vector3 start, Vector3 end)
    {
        Vector3 dir = Direction(start, end);
        // The off-plane axis is dropped and the rest renormalized, so the length is one unless the
        // whole direction lay on the dropped axis.
        if (FlipManager.flipped) return new Vector3(dir.x, dir.y, 0).normalized;
        else return new Vector3(dir.x, 0, dir.z).normalized;
    }

    //Calculates position in 3D space
    public static Vector3 NormalizePosition(Vector3 position, float height = -5f)
    {
        // The 2D y component becomes world z, and the point is placed at the given height.
        return new Vector3(position.x, height, position.y);
    }

    public static Vector3 FlipPosition(Vector3 position, bool inBackground = false)
    {
        // World z moves onto y, and z is fixed at 4.5 for background objects and at 1 otherwise.
        if (inBackground) return new Vector3(position.x, position.z, 4.5f);
        else return new Vector3(position.x, position.z, 1f);
    }

    //Returns true if Vector2Int is valid within two-dimensional array
    public static bool IsValidIndex2D<T>(T[,] array, Vector2Int index)
    {
        // The outer border is excluded, so in a 5x5 array only indices 1 to 3 on each axis pass.
        return index.x > 0 && index.x < array.GetLength(0) - 1 &&
            index.y > 0 && index.y < array.GetLength(1) - 1;
    }

    public class CollisionInfo
    {
        public readonly bool hit;
        public readonly Vector3 position;
        public readonly Vector3 surfaceNormal;
        public CollisionInfo(bool hit, Vector3 position, Vector3 surfaceNormal)
        {
            this.hit = hit;
            this.position = position;
            this.surfaceNormal = surfaceNormal;
        }
    }

    public static bool CheckForCollision(Vector3 start, Vector3 end, LayerMask mask, out CollisionInfo collisionInfo, bool draw = false)
    {
        Vector3 dir = Direction(start, end);
        float dist = Vector3.Distance(start, end);

        // The ray length equals the distance between the points, so only hits between start and
        // end count.
        bool hit = Physics.Raycast(new Ray(start, dir), out RaycastHit rayHit, dist, mask);
        // On a miss collisionInfo is null, so callers must check the return value first.
        if (hit) collisionInfo = new CollisionInfo(hit, rayHit.point, rayHit.normal);
        else collisionInfo = null;

        if (draw)
        {
            Color color = hit ? Color.green : Color.red;
            Debug.DrawRay(start, dist * dir, color, 10f);
        }

        return hit;
    }

    public static bool CheckForCollision(Vector3 start, Vector3 end, LayerMask mask, bool draw = false)
    {
        return CheckForCollision(start, end, mask, out CollisionInfo collisionInfo, draw);
    }

    /// <summary>
    /// Both constraint sets freeze all rotation. This one also freezes Z position, which matches
    /// flipped X–Y movement, and the next freezes Y.
    /// </summary>
    public static RigidbodyConstraints GetFlippedConstraints()
    {
        return RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ;
    }

    public static RigidbodyConstraints GetNormalizedConstraints()
    {
        return RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
    }
}
