/*
 * Builds a cave-style grid in which 1 marks a wall and 0 open floor. It starts with a seeded
 * random fill inside a solid wall frame, then runs several in-place cellular-automaton smoothing
 * passes, then cleans up regions. The cleanup flood-fills 4-connected wall and floor regions
 * inside the frame and turns undersized ones into the opposite tile type. It then joins the
 * surviving floor regions to the largest one with straight carved corridors, picking the nearest
 * control tiles each time. Because corridors can split or create small regions, the region removal
 * runs a second time, and every step mutates one shared array, so the call order in GenerateMap
 * matters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class HeightMapGenerator
{
    /// <summary>
    /// The numeric values are what the map stores: RoomTile is 0 and WallTile is 1, which lets
    /// GetNeighbourCount count walls by summing cell values.
    /// </summary>
    private enum TileType { RoomTile, WallTile }

    /// <summary>
    /// Width and height describe the interior, and the returned array is larger by borderSize on
    /// every side. Both thresholds are tile counts: regions with fewer tiles than the threshold are
    /// removed.
    /// </summary>
    public static int[,] GenerateMap(int seed, int width, int height, int borderSize, int fillPercentage, int smoothCycles, int wallTileTreshold, int roomTileTreshold)
    {
        int[,] map = RandomFill(seed, width, height, borderSize, fillPercentage);

        for (int smoothCycle = 0; smoothCycle < smoothCycles; smoothCycle++) 
        {
            SmoothMap(ref map);
        }

        ProcessMap(ref map, wallTileTreshold, roomTileTreshold, borderSize);

        return map;
    }

    private static int[,] RandomFill(int seed, int width, int height, int borderSize, int fillPercentage)
    {
        int[,] map = new int[width + (borderSize * 2), height + (borderSize * 2)];
        System.Random random;

        // Example: width 100 with borderSize 5 gives 110 columns, indices 0 to 109.
        int borderedWidth = width + (borderSize * 2);
        int borderedHeight = height + (borderSize * 2);

        // Set seed for random generation of noise values. If Seed == 0 the current time is used as seed - different values for each run so different maps.
        if (seed == 0) { random = new System.Random(); }
        else { random = new System.Random(seed); }

        for (int positionX = 0; positionX < borderedWidth; positionX++)
        {
            for (int positionY = 0; positionY < borderedHeight; positionY++)
            {
                // If tile is in border, should allways be a wall tile.
                bool isBorderTile = (positionX <= borderSize || positionX >= borderedWidth - borderSize - 1 || positionY <= borderSize || positionY >= borderedHeight - borderSize - 1);

                // Next(0, 100) yields 0 to 99, so fillPercentage 50 makes about half the interior
                // walls, 0 makes no interior walls, and 100 or more makes all of it walls.
                if (isBorderTile) { map[positionX, positionY] = (int)TileType.WallTile; }
                else { map[positionX, positionY] = (random.Next(0, 100) < fillPercentage) ? (int)TileType.WallTile : (int)TileType.RoomTile; }
            }
        }

        return map;
    }

    /// <summary>
    /// Cells are overwritten in the same array during the scan, so tiles visited later (higher x,
    /// then higher y) count neighbours already smoothed in this pass, and the result depends on
    /// this scan order.
    /// </summary>
    private static void SmoothMap(ref int[,] map)
    {
        for (int positionX = 0; positionX < map.GetLength(0); positionX++) 
        {
            for (int positionY = 0; positionY < map.GetLength(1); positionY++) 
            {
                int numNeighbourWallTiles = GetNeighbourCount(positionX, positionY, map);

                // Five or more wall neighbours make the tile a wall, three or fewer make it floor,
                // and exactly four leaves it as it is.
                if (numNeighbourWallTiles > 4) map[positionX, positionY] = (int)TileType.WallTile;
                else if (numNeighbourWallTiles < 4) map[positionX, positionY] = (int)TileType.RoomTile;
                //else Keep tiletype.
            }
        }
    }

    /// <summary>
    /// Counts walls among the eight surrounding tiles by adding their values, since walls are 1 and
    /// floor 0. Positions outside the array count as walls, so a corner tile has five off-map
    /// neighbours and always scores at least 5, which keeps the array edges solid.
    /// </summary>
    private static int GetNeighbourCount(int positionX, int positionY, int[,] map)
    {
        int width = map.GetLength(0);
        int height = map.GetLength(1);
        int numberWallTiles = 0;

        // MooreNeighbourhood: 
        for (int currentPositionX = positionX -1; currentPositionX <= positionX + 1; currentPositionX++) 
        {
            for (int currentPositionY = positionY -1; currentPositionY <= positionY + 1; currentPositionY++) 
            {
                bool outOfBounds = (currentPositionX < 0 || currentPositionX >= width || currentPositionY < 0 || currentPositionY >= height);

                if (!outOfBounds)
                {
                    bool isNeighbourNotSelf = (currentPositionX != positionX || currentPositionY != positionY);
                    if (isNeighbourNotSelf) { numberWallTiles += map[currentPositionX, currentPositionY]; }
                }
                else { numberWallTiles++; }
            } 
        }

        return numberWallTiles;
    }

    /// <summary>
    /// Both region lists are taken from the same state before either removal loop changes tiles.
    /// Floor created by removing small wall regions is therefore not part of any room region in
    /// this first pass.
    /// </summary>
    private static void ProcessMap(ref int[,] map, int wallTileTreshold, int roomTileTreshold, int borderSize)
    {
        // Remove unwanted small wall regions:
        List<List<Tile>> wallRegions = GetRegions(map, TileType.WallTile, borderSize);
        List<List<Tile>> roomRegions = GetRegions(map, TileType.RoomTile, borderSize);

        foreach (List<Tile> wallRegion in wallRegions)
        {
            // Example: with wallTileTreshold 40, a wall island of 39 tiles becomes floor and one
            // of 40 stays.
            if (wallRegion.Count < wallTileTreshold)
            {
                foreach (Tile tile in wallRegion)
                {
                    map[tile.x, tile.y] = (int)TileType.RoomTile;
                }
            }
        }

        // Remove and connect unwanetd small room regions:
        List<Room> rooms = new List<Room>();

        foreach (List<Tile> roomRegion in roomRegions)
        {
            if (roomRegion.Count < roomTileTreshold)
            {
                foreach (Tile tile in roomRegion)
                {
                    map[tile.x, tile.y] = (int)TileType.WallTile;
                }
            }
            else
            {
                // Only rooms at or above the threshold take part in connecting.
                rooms.Add(new Room(roomRegion));
            }
        }

        rooms.Sort(); // Sorted by regoin size (see Room - IComparable method).
        if (rooms.Count > 0)
        {
            // After the descending sort the largest room is first and seeds the connected set that
            // ConnectRooms grows.
            rooms[0].isMainRoom = true;
            rooms[0].isConnected = true;

            ConnectRooms(ref map, rooms, rooms[0], map.GetLength(0), map.GetLength(1));
        }

        // Recalculate all wall and room regions after connecting rooms, as the room regoins are not recalculated when the rooms are connected.
        wallRegions = GetRegions(map, TileType.WallTile, borderSize);
        roomRegions = GetRegions(map, TileType.RoomTile, borderSize);

        // These are the same thresholds as the first pass: floor pockets cut off or wall fragments
        // pinched off by corridors are removed again, and no corridor step follows this pass.
        foreach (List<Tile> wallRegion in wallRegions)
        {
            if (wallRegion.Count < wallTileTreshold)
            {
                foreach (Tile tile in wallRegion)
                {
                    map[tile.x, tile.y] = (int)TileType.RoomTile;
                }
            }
        }

        foreach (List<Tile> roomRegion in roomRegions)
        {
            if (roomRegion.Count < roomTileTreshold)
            {
                foreach (Tile tile in roomRegion)
                {
                    map[tile.x, tile.y] = (int)TileType.WallTile;
                }
            }
        }
    }

    // Get list of all adjecent wall or room tiles (contigious tile region). Use flood fill algorithm.
    private static List<List<Tile>> GetRegions(int[,] map, TileType tileType, int borderSize)
    {
        int width = map.GetLength(0);
        int height = map.GetLength(1);
        
        List<List<Tile>> regions = new List<List<Tile>>();
        // Marks every tile already placed in a region, so each tile lands in exactly one region
        // and no region is returned twice.
        bool[,] visited = new bool[width, height];

        for (int positionX = 0; positionX < width; positionX++)
        {
            for (int positionY = 0; positionY < height; positionY++) 
            {
                // Only tiles strictly inside the frame (see isInRange) are considered, so the
                // frame never forms a wall region and is never flipped.
                if (isInRange(positionX, positionY, width, height, borderSize))
                {
                    bool isTileToVisit = (map[positionX, positionY] == (int)tileType && !visited[positionX, positionY]);

                    if (isTileToVisit)
                    {
                        List<Tile> region = GetRegion(new Vector2Int(positionX, positionY), map, tileType, width, height, borderSize);
                        regions.Add(region);

                        foreach (Tile tile in region)
                        {
                            visited[tile.x, tile.y] = true;
                        }
                    }
                }
            }
        }
        return regions;
    }

    // Get a list of all contigious tiles by using flood fill algorithm.
    private static List<Tile> GetRegion(Vector2Int startPosition, int[,] map, TileType tileType, int width, int height, int borderSize)
    {
        List<Tile> region = new List<Tile>();
        // This visited grid belongs to this fill alone. Tiles are marked when queued, not when
        // dequeued, so no tile is queued twice.
        bool[,] visited = new bool[width, height];
        Queue<Tile> queue = new Queue<Tile>();

        queue.Enqueue(new Tile(startPosition.x, startPosition.y));
        visited[startPosition.x, startPosition.y] = true;

        while (queue.Count > 0) 
        {
            Tile tile = queue.Dequeue();
            region.Add(tile);

            // Only the four orthogonal neighbours are followed, so tiles that touch only
            // diagonally form separate regions, unlike the eight-neighbour count used for
            // smoothing.
            List<Tile> neighbours = new List<Tile>();
            neighbours.Add(new Tile(tile.x, tile.y + 1));
            neighbours.Add(new Tile(tile.x + 1, tile.y));
            neighbours.Add(new Tile(tile.x, tile.y - 1));
            neighbours.Add(new Tile(tile.x - 1, tile.y));

            foreach (Tile neighbour in neighbours)
            {
                if (isInRange(neighbour.x, neighbour.y, width, height, borderSize))
                {
                    bool isTileToVisit = (!visited[neighbour.x, neighbour.y] && map[neighbour.x, neighbour.y] == (int)tileType);

                    if (isTileToVisit) 
                    {
                        queue.Enqueue(new Tile(neighbour.x, neighbour.y));
                        visited[neighbour.x, neighbour.y] = true;
                    }
                }
            }

        }
        return region;
    }

    // Connect two regions. Regions start out unconnected and main room is connected from the begining.
    private static void ConnectRooms(ref int[,] map, List<Room> rooms, Room mainRoom, int width, int height)
    {
        // Each call compares every connected room with every unconnected one and keeps the pair
        // whose control tiles are closest. Rooms therefore join one at a time, each by its
        // shortest link to the already connected set.
        float minDistance = float.MaxValue;
        Room connectedRoom = new Room();
        Room unconnectedRoom = new Room();
        bool foundConnection = false;

        foreach (Room currentRoom in rooms)
        {
            if (currentRoom.isConnected) 
            {
                foreach (Room unconnectedRoom_ in rooms)
                {
                    if (currentRoom != unconnectedRoom_ && !unconnectedRoom_.isConnected)
                    {
                        float distance = TileDistance(currentRoom.controlTile, unconnectedRoom_.controlTile);

                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            connectedRoom = currentRoom;
                            unconnectedRoom = unconnectedRoom_;
                            foundConnection = true;
                        }
                    }
                }
            }
        }

        // Recursion stops once no unconnected room remains, and each call connects one room, so
        // the method recurses once per room to be joined.
        if (foundConnection)
        {
            ConnectTiles(ref map, connectedRoom.controlTile, unconnectedRoom.controlTile, width, height);

            unconnectedRoom.isConnected = true;
            ConnectRooms(ref map, rooms, mainRoom, width, height);
        }
    }

    // Draw straight line between two points and set value on all involved tiles to zero (roomTile).
    private static void ConnectTiles(ref int[,] map, Tile tileA, Tile tileB, int width, int height)
    {
        List<Tile> line = new List<Tile>();

        int deltaX = tileB.x - tileA.x;
        int deltaY = tileB.y - tileA.y;
        // Steps equal the longer axis, so the line advances one tile on that axis and a fraction
        // on the other. Example: (10,10) to (16,13) gives 6 steps with increments 1 and 0.5,
        // producing (10,10), (11,10), (12,11), (13,11), (14,12), (15,12), (16,13) after
        // truncation.
        int steps = (Mathf.Abs(deltaX) > Mathf.Abs(deltaY)) ? Mathf.Abs(deltaX) : Mathf.Abs(deltaY);
        float xIncrement = (float)deltaX / steps;
        float yIncrement = (float)deltaY / steps;

        float x = tileA.x;
        float y = tileA.y;

        for (int i = 0; i <= steps; i++) 
        {
            line.Add(new Tile((int)x, (int)y));
            x += xIncrement;
            y += yIncrement;
        }

        foreach (Tile tile in line)
        {
            // Each line tile clears a 5 by 5 square centred on it, clamped to the array, so
            // corridors are about five tiles wide.
            for (int currentPositionX = Mathf.Max(tile.x - 2, 0); currentPositionX <= Mathf.Min(tile.x + 2, width - 1); currentPositionX++)
            {
                for (int currentPositionY = Mathf.Max(tile.y - 2, 0); currentPositionY <= Mathf.Min(tile.y + 2, height - 1); currentPositionY++)
                {
                    map[currentPositionX, currentPositionY] = (int)TileType.RoomTile;
                }
            }
        }

    }

    private static float TileDistance(Tile tileA, Tile tileB)
    {
        // Returns the squared distance, which ranks pairs the same way as true distance without a
        // square root; (0,0) to (3,4) gives 25.
        return (Mathf.Pow(Mathf.Abs(tileA.x - tileB.x), 2) + Mathf.Pow(Mathf.Abs(tileA.y - tileB.y), 2));
    }

    private static Vector3 GetRealPosition(Tile tile, int width, int height)
    {
        // Centres the tile on the origin in the XZ plane using integer division; with width 110, a
        // tile at x 55 maps to 0.
        return new Vector3(tile.x - width/2, 0, tile.y - height/2);
    }

    private static bool isInRange(int x, int y, int width, int height, int borderSize)
    {
        // The limits are exclusive: with 110 columns and border 5, only x from 6 to 104 is in
        // range.
        return (x > borderSize && x < (width - borderSize) && y > borderSize && y < (height - borderSize));
    }

    private struct Tile
    {
        public readonly int x;
        public readonly int y;

        public Tile(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    private class Room : System.IComparable<Room>
    {
        private List<Tile> tiles;
        public Tile controlTile;
        public int size;
        public bool isMainRoom;
        public bool isConnected;

        /// <summary>
        /// Gives ConnectRooms placeholder values to hold before a real pair is found.
        /// </summary>
        public Room()
        {
        }

        public Room(List<Tile> tiles)
        {
            this.tiles = tiles;
            // The control tile is the middle entry in flood-fill order, not the geometric centre;
            // for 41 tiles it is index 20. ConnectRooms measures distances and draws corridors
            // between these tiles.
            controlTile = tiles[tiles.Count / 2];
            size = tiles.Count;
        }

        // Larger rooms come first.
        public int CompareTo(Room other)
        {
            // Comparing other against this reverses the natural order.
            return other.size.CompareTo(size);
        }
    }

    private struct Connection
    {
        Tile tileA;
        Tile tileB;

        public Connection(Tile tileA, Tile tileB)
        {
            this.tileA = tileA;
            this.tileB = tileB;
        }
    }
}
