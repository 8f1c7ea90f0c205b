/*
 * Populates a map with props by sampling a grid of probe points laid over the map area.
 * SpawnObjects rebuilds that grid from the map size, clears previously spawned children, runs each
 * spawn routine in turn and then raises ObjectsSpawned. Each grid node records whether a vertical
 * probe hit the not-walkable layers. The grid-based routines ask GetPositionsByMatrix for nodes
 * whose neighbourhood matches a pattern of open, occupied and ignored cells and that lie far
 * enough from both portals. Chosen nodes are blacklisted, so the shared grid carries state from
 * one routine to the next and the call order decides which object type gets first pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{
    /// <summary>
    /// When true, OnDrawGizmos paints every grid node in the scene view; it has no effect on
    /// spawning.
    /// </summary>
    public bool drawGizmos = false;

    // Objects spawned event
    public static Action<MapData> ObjectsSpawned;

    // Spawn radius around portals - no objects will be spawned here
    [SerializeField] private float spaceAroundPortals;

    // Collision Object Layers ~ Not walkable
    [SerializeField] private LayerMask notWalkableMask;

    // Space in meters in checking grid
    [SerializeField] private float checkSpace;

    // Spawner objects
    [SerializeField] private PortalSpawner portalSpawner;
    /// <summary>
    /// Each list is a pool of variants and every spawned instance picks one at random, so a list
    /// needs at least one entry whenever its count is positive.
    /// </summary>
    [SerializeField] private List<ObjectStats> barrels;
    [SerializeField] private int numberOfBarrels;
    [SerializeField] private List<ObjectStats> rocks;
    [SerializeField] private int numberOfRocks;
    [SerializeField] private List<ObjectStats> crystals;
    [SerializeField] private int numberOfCrystals;
    [SerializeField] private List<ObjectStats> plants;
    [SerializeField] private int numberOfPlants;
    [SerializeField] private List<ObjectStats> stalactites;
    [SerializeField] private int numberOfStalactites;
    [SerializeField] private ObjectStats fallDoor;
    [SerializeField] private int numberOfFallDoors;
    [SerializeField] private GameObject cannonPrefab;
    [SerializeField] private int numOfCannons;

    // The grid with all nodes
    private CheckGrid grid;


    public void SpawnObjects(MapData mapData)
    {
        Debug.Log("Spawning objects ...");
        // A fresh grid discards blacklist marks left over from the previous map.
        grid = new CheckGrid(mapData.width, mapData.height, notWalkableMask, checkSpace);
       
        // Remove old objects
        for(int i=0; i< transform.childCount; i++) {
            Destroy(transform.GetChild(i).gameObject);
        }

        // Order matters: grid-based routines blacklist what they pick, so barrels claim nodes
        // before fall doors, and stationary props and stalactites get what remains; cannons do not
        // touch the blacklist.
        SpawnCannons();
        SpawnBarrels();
        SpawnFallDoors();
        SpawnStationary();
        SpawnStalactites();



        // Raise spawn event
        ObjectsSpawned?.Invoke(mapData);
    }

    /// <summary>
    /// Finds wall surfaces by sampling numOfCannons / 3 + 3 random nodes (integer division, so 6
    /// cannons give 5 samples). From each open node it casts horizontally in eight compass
    /// directions, and every hit becomes a candidate; up to numOfCannons distinct candidates are
    /// then taken at random.
    /// </summary>
    void SpawnCannons() {
        List<Utils.CollisionInfo> cannons = new();
        for (int i = 0; i < numOfCannons / 3 + 3; i++) {
            int gridX = UnityEngine.Random.Range(0, grid.nodes.GetLength(0));
            int gridY = UnityEngine.Random.Range(0, grid.nodes.GetLength(1));
            CheckNode currNode = grid.nodes[gridX, gridY];
            // Only open nodes serve as cast origins, because occupied ones lie inside obstacles.
            if (currNode.collision != CheckType.NO) continue;

            // grid.width and grid.height are node counts, not map units, and their sum is halved
            // with integer division before becoming a float, e.g. 21 and 16 nodes give a ray
            // length of 18.
            float range = (grid.width+grid.height)/2;
            Vector3 LB = (Vector3.left + Vector3.back).normalized;
            Vector3 LF = (Vector3.left + Vector3.forward).normalized;
            Vector3 RB = (Vector3.right + Vector3.back).normalized;
            Vector3 RF = (Vector3.right + Vector3.forward).normalized;
            // Lifted two units above the node, which itself sits at y = -5.
            Vector3 origin = currNode.position + 2*Vector3.up;
            foreach(Vector3 direction in new Vector3[] {LB, Vector3.back, RB, Vector3.right, RF, Vector3.forward, LF, Vector3.left}){
                // One sample can add up to eight candidates, one per direction that hits a
                // not-walkable surface.
                if (Utils.CheckForCollision(origin, origin + range*direction, notWalkableMask, out Utils.CollisionInfo collisionInfo, draw: false)) {
                    cannons.Add(collisionInfo);
                }
            }
        }
        
        for (int i = 0; i < numOfCannons; i++)
        {
            // When there are fewer candidates than requested, fewer cannons are placed.
            if (cannons.Count == 0) break;

            int cannonIndex = UnityEngine.Random.Range(0, cannons.Count);
            Utils.CollisionInfo cInfo = cannons[cannonIndex];
            
            GameObject cannonInstance = Instantiate(cannonPrefab, parent:this.transform, instantiateInWorldSpace:true);
            // LookRotation aims the cannon's forward axis along the hit surface normal, away from
            // the wall.
            cannonInstance.transform.SetPositionAndRotation(cInfo.position, Quaternion.LookRotation(cInfo.surfaceNormal, Vector3.up));

            // Removing the used candidate keeps two cannons from sharing a hit point.
            cannons.RemoveAt(cannonIndex);
        }
    }

    /// <summary>
    /// The 3 by 3 all-open pattern requires the node and its eight neighbours to be unobstructed
    /// and not yet claimed.
    /// </summary>
    void SpawnBarrels() {
        // Possible cells for spawning barrels
        CheckType[,] positionMatrix = {
            {CheckType.NO, CheckType.NO, CheckType.NO},
            {CheckType.NO, CheckType.NO, CheckType.NO},
            {CheckType.NO, CheckType.NO, CheckType.NO},
        };
        // At most numberOfBarrels positions come back, and fewer when not enough nodes match.
        List<Vector3> barrelPositions = GetPositionsByMatrix(positionMatrix, numberOfBarrels).Distinct().ToList();

        foreach(Vector3 pos in barrelPositions) {
            int objectIndex = UnityEngine.Random.Range(0, barrels.Count);
            
            Instantiate(barrels[objectIndex].objectPrefab, transform).transform.position = pos; 
        }
    }

    /// <summary>
    /// In the pattern below, the first index runs along grid x and the second along grid z, with
    /// the centre at [2,5]. Traced through CheckMatrix, the door node needs an obstacle three cells
    /// behind it in z, plus a five-cell-wide band that is fully open from two cells behind it to
    /// five cells ahead; all other cells are ignored.
    /// </summary>
    void SpawnFallDoors() {
        // Possible cells for spawning fall doors
        CheckType[,] positionMatrix = {
            {CheckType.None, CheckType.None,    CheckType.None, CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,    CheckType.NO,   CheckType.NO},
            {CheckType.None, CheckType.None,
                                                CheckType.None, CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,    CheckType.NO,   CheckType.NO},
            {CheckType.None, CheckType.None,    CheckType.OC,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,    CheckType.NO,   CheckType.NO},
            {CheckType.None, CheckType.None,    CheckType.None, CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,    CheckType.NO,   CheckType.NO},
            {CheckType.None, CheckType.None,    CheckType.None, CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,   CheckType.NO,    CheckType.NO,   CheckType.NO},
        };
        List<Vector3> fallDoorPositions = GetPositionsByMatrix(positionMatrix, numberOfFallDoors).Distinct().ToList();

        foreach(Vector3 pos in fallDoorPositions) {
            Instantiate(fallDoor.objectPrefab, transform).transform.position = pos;
        }
    }

    /// <summary>
    /// Rocks, crystals and plants share one draw so they never overlap. Positions are consumed in
    /// order: 4 rocks, 3 crystals and 5 plants make positions 1–4 rocks, 5–7 crystals and 8–12
    /// plants. A shortfall of matching nodes removes plants first, then crystals.
    /// </summary>
    void SpawnStationary() {
        CheckType[,] positionMatrix = {
            {CheckType.NO, CheckType.NO, CheckType.NO},
            {CheckType.NO, CheckType.NO, CheckType.NO},
            {CheckType.NO, CheckType.NO, CheckType.NO},
        };

        int totalObjects = numberOfRocks + numberOfCrystals + numberOfPlants;
        List<Vector3> allPositions = GetPositionsByMatrix(positionMatrix, totalObjects);
        int spawnCounter = 0;

        foreach(Vector3 pos in allPositions.Distinct().ToList()) {
            spawnCounter++;

            GameObject spawnedObject;
            if (spawnCounter <= numberOfRocks) {
                int objectIndex = UnityEngine.Random.Range(0, rocks.Count);
                spawnedObject = Instantiate(rocks[objectIndex].objectPrefab, transform);
            }
            else if (spawnCounter <= (numberOfRocks + numberOfCrystals)) {
                int objectIndex = UnityEngine.Random.Range(0, crystals.Count);
                spawnedObject = Instantiate(crystals[objectIndex].objectPrefab, transform);
            }
            else {
                int objectIndex = UnityEngine.Random.Range(0, plants.Count);
                spawnedObject = Instantiate(plants[objectIndex].objectPrefab, transform);
            }

            // Jitter of up to half a unit on x and z breaks up the grid alignment, while the
            // height stays at the node's.
            float randomShifts_x = UnityEngine.Random.Range(-0.5f, 0.5f);
            float randomShifts_z = UnityEngine.Random.Range(-0.5f, 0.5f); 
            spawnedObject.transform.position = pos + new Vector3(randomShifts_x, 0, randomShifts_z);    

            // The integer overload of Random.Range excludes its maximum, so the yaw is a whole
            // number of degrees from 0 to 359.
            float rndRotation = UnityEngine.Random.Range(0, 360);     
            spawnedObject.transform.rotation  = Quaternion.Euler(0, rndRotation, 0); 
        }
    }

    /// <summary>
    /// The pattern is 5 by 3 with its centre at [2,1]. The node and the cell ahead of it in z must
    /// be open across a five-cell band in x, and the row directly behind it in z must be occupied
    /// across that same band, so the prop stands against an obstacle edge.
    /// </summary>
    void SpawnStalactites() {
        // Possible cells for spawning stalactites
        CheckType[,] positionMatrix = {
            {CheckType.OC, CheckType.NO   , CheckType.NO},
            {CheckType.OC, CheckType.NO   , CheckType.NO},
            {CheckType.OC, CheckType.NO   , CheckType.NO},
            {CheckType.OC, CheckType.NO   , CheckType.NO},
            {CheckType.OC, CheckType.NO   , CheckType.NO},
        };
        List<Vector3> stalactitePositions = GetPositionsByMatrix(positionMatrix, numberOfStalactites).Distinct().ToList();

        foreach(Vector3 pos in stalactitePositions) {
            int objectIndex = UnityEngine.Random.Range(0, stalactites.Count);
            Instantiate(stalactites[objectIndex].objectPrefab, transform).transform.position = pos; 
        }
    }


    /// <summary>
    /// Scans every interior node, skipping the outermost ring, and keeps those that match the
    /// pattern and lie outside spaceAroundPortals of both portals. It then draws up to count of
    /// them at random without replacement. PortalSpawner.entryPortal and exitPortal must be set
    /// before this runs.
    /// </summary>
    List<Vector3> GetPositionsByMatrix(CheckType[,] positionMatrix, int count) {
        // Find possible spawn positions
        List<CheckNode> possibleSpawnPositions = new List<CheckNode>();
        for(int z = 1; z < grid.height-1; z++) {
            for(int x = 1; x < grid.width-1; x++) {
                CheckNode node = grid.nodes[x, z];
                bool isAwayFromPortals = Utils.Distance2D(node.position, PortalSpawner.entryPortal.position) > spaceAroundPortals 
                        && Utils.Distance2D(node.position, PortalSpawner.exitPortal.position) > spaceAroundPortals;
                if (grid.CheckMatrix(x, z, positionMatrix) && isAwayFromPortals) {
                    possibleSpawnPositions.Add(node);
                }
            }
        }

        // No possible spawn position found
        if (possibleSpawnPositions.Count == 0) {
            return new List<Vector3>();
        }

        // Crere random chosen positions
        List<CheckNode> chosenPositions = new List<CheckNode>();
        for(int i = 0; i < count; i++) {
            // Stops early when count exceeds the matching nodes; a count of zero or less yields an
            // empty list.
            if (possibleSpawnPositions.Count <= 0) break;
            int rndIndex = UnityEngine.Random.Range(0, possibleSpawnPositions.Count);
            chosenPositions.Add(possibleSpawnPositions[rndIndex]);
            // Removing the drawn node keeps it from being chosen twice within one call.
            possibleSpawnPositions.Remove(possibleSpawnPositions[rndIndex]);
        }

        // Adding chosen blacklisted positions so other objects dont spawn in it
        foreach(CheckNode chosenPos in chosenPositions) {
            // These marks make later CheckMatrix calls reject any pattern that covers these nodes
            // with a non-None cell.
            chosenPos.blacklisted = true;
        }
        
        // Create positions to spawn for easier access
        return chosenPositions.Select(item => item.position).ToList();
    }

    #region Vizualisation
    /// <summary>
    /// Colour precedence is claimed nodes red, occupied black, open green and anything else blue;
    /// each cube is one unit wide regardless of checkSpace.
    /// </summary>
    private void OnDrawGizmos() {
        if (!drawGizmos) return;
        if (grid == null) return;

        CheckNode[,] positionsArr = grid.nodes;
        // GetUpperBound returns the last index, hence the inclusive loop conditions below.
        int lengthX = positionsArr.GetUpperBound(0);
        int lengthZ = positionsArr.GetUpperBound(1);     

        for(int x = positionsArr.GetLowerBound(0); x <= lengthX; x++) {
            for(int z = positionsArr.GetLowerBound(1); z <= lengthZ; z++) {
                CheckNode node = positionsArr[x, z];    
                Color color;       
                if (node.blacklisted) color = Color.red;
                else if (node.collision == CheckType.OC) color = Color.black;
                else if (node.collision == CheckType.NO) color = Color.green;
                else color = Color.blue;
                Gizmos.color = color;
                Gizmos.DrawCube(node.position, Vector3.one);
            }
        }
    }
    #endregion


    #region GridCheck
    /// <summary>
    /// Nodes are laid out centred on the world origin, checkSpace apart, at y = -5.
    /// </summary>
    private class CheckGrid {     
        public CheckNode[,] nodes;       

        public int width;
        public int height;


        /// <summary>
        /// width / 2 and height / 2 are integer divisions, e.g. width 40 with space 2 gives 21
        /// columns from x = -20 to x = 20.
        /// </summary>
        public CheckGrid(int width, int height, LayerMask mask, float space) {
            // Create nodes
            this.nodes = new CheckNode[(int)(width / space) + 1, (int)(height / space) + 1];
            for(int z = 0; z < nodes.GetLength(1); z++) {
                for(int x = 0; x < nodes.GetLength(0); x++) {
                    Vector3 position = new Vector3(x * space - width/2, -5, z * space - height/2);
                    nodes[x, z] = new CheckNode(position, mask);
                }
            }
            // From here on width and height hold node counts rather than map units, which
            // SpawnCannons and GetPositionsByMatrix rely on.
            this.width = nodes.GetLength(0);
            this.height = nodes.GetLength(1);
        }

        /// <summary>
        /// Centres the pattern on (middleX, middleY), with the pattern's first index mapped to grid
        /// x and its second to grid z. Cells that fall off the grid are skipped and so count as a
        /// match, and None cells match anything. Every other cell fails on a claimed node or on a
        /// differing collision state. Even-sized patterns have no centre and are rejected with a
        /// log message.
        /// </summary>
        public bool CheckMatrix(int middleX, int middleY, CheckType[,] matrix) {
            int length = matrix.GetLength(0);
            int width = matrix.GetLength(1);

            // matrix has to be odd x odd
            if (length % 2 != 1 || width % 2 != 1) {
                Debug.Log("Position matrix for spawning objects must have middle cell.");
                return false;
            }

            for(int z = 0; z < width; z++) {
                for(int x = 0; x < length; x++) {

                    // go from middle (grid O | X O | grid O)
                    // upper left corner
                    int gridX = middleX - (length-1) / 2 + x;
                    // For example, a 3-wide pattern centred at 10 covers 9, 10 and 11.
                    int gridZ = middleY - (width-1) / 2 + z;

                    // out of bounds
                    if (gridX < 0 || gridZ < 0 || gridX >= nodes.GetLength(0) || gridZ >= nodes.GetLength(1)) {
                        continue;
                    }
                    CheckNode node = nodes[gridX, gridZ];
                    if (node.blacklisted && matrix[x, z] != CheckType.None) return false;
                    if (matrix[x, z] != node.collision && matrix[x, z] != CheckType.None) return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// The collision state is fixed at construction by a single vertical probe; only blacklisted
    /// changes afterwards.
    /// </summary>
    private class CheckNode {

        public readonly Vector3 position;

        public bool blacklisted = false;
        public CheckType collision = CheckType.None;

        public CheckNode(Vector3 position, LayerMask mask) {
            this.position = position;
            // The probe spans from 10 units above to 10 units below the node, so any not-walkable
            // collider in that span marks the node occupied.
            bool collision = Utils.CheckForCollision(position + 10*Vector3.up, position + 10*Vector3.down, mask, false);
            this.collision = collision ? CheckType.OC : CheckType.NO;
        }
    }

    /// <summary>
    /// NO marks an open node and OC an occupied one; the constructor never assigns None, which
    /// serves as a wildcard in spawn patterns.
    /// </summary>
    public enum CheckType {
        NO,
        OC,
        None
    }
    #endregion
}
