/*
 * Plays the Level scene and checks its cave, portals, object placement, pathfinding, movement,
 * side-view flip, items, combat and traps. Each test starts with Play.Load. It then drives the
 * game with typed input lines such as "wait 20", "Flip" or "click DrawInEditor", and reads back
 * static state such as PortalSpawner's portals, LevelManager.levelNumber and the HUD fields in
 * Scenes. Private fields are read and written by name through Play.Get and Play.Set. Object
 * equality with null follows the stub's rule that a destroyed object equals null, which the
 * level-change and combat tests rely on.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTests
{
    /// <summary>
    /// Looks the mesh up anew on each call, through the MapGenerator's child named "Mesh" and its
    /// MeshCollider, so a test can hold an earlier result and compare it with a rebuilt one.
    /// </summary>
    private static Mesh WallMesh() => Play.Find<MapGenerator>().transform.Find("Mesh").GetComponent<MeshCollider>().sharedMesh;

    [Fact]
    public void TheLevelStartsWithACaveItsPortalsAndThePlayerOnTheEntry()
    {
        (MapData map, int seed) generated = default;
        // The handler is attached only around Load, so the map and seed recorded are those of the
        // generation the load triggers, and later loads in other tests cannot overwrite the local.
        System.Action<MapData, int> keep = (map, seed) => generated = (map, seed);
        MapGenerator.MeshGenerated += keep;
        Play.Load("Level");
        MapGenerator.MeshGenerated -= keep;

        Assert.NotEmpty(WallMesh().triangles);
        Assert.Equal("EntryPortal", PortalSpawner.entryPortal.portalObject.tag);
        Assert.Equal("LeavePortal", PortalSpawner.exitPortal.portalObject.tag);
        Assert.True(Vector3.Distance(PortalSpawner.entryPortal.position, PortalSpawner.exitPortal.position) > 20);

        // The portals stand on room tiles, the exit on the one farthest from the entry.
        Assert.Equal(2, generated.seed);
        // A 50-by-50 grid indexed [x, y]; in the checks below 0 is a room tile and 1 is a wall.
        int[,] tiles = generated.map.heightMap;
        // Shifts world x and z by 25 to get a grid index; the cast truncates toward zero, so x =
        // -23.4 gives -23 and then tile 2, and both -0.5 and 0.5 land on tile 25.
        Vector2Int Tile(Vector3 position) => new Vector2Int((int)position.x + 25, (int)position.z + 25);
        Vector2Int entry = Tile(PortalSpawner.entryPortal.position), exit = Tile(PortalSpawner.exitPortal.position);
        Assert.Equal((0, 0), (tiles[entry.x, entry.y], tiles[exit.x, exit.y]));
        // Squared distance, which is enough for comparing; for example (3, 4) from (0, 0) gives
        // 25.
        float Distance(int x, int y, Vector2Int tile) => (x - tile.x) * (x - tile.x) + (y - tile.y) * (y - tile.y);
        for (int x = 0; x < 50; x++)
        {
            for (int y = 0; y < 50; y++)
            {
                // Every tile is either a wall or no farther from the entry than the exit is, so
                // the exit sits on a farthest room tile (ties allowed).
                Assert.True(tiles[x, y] == 1 || Distance(x, y, entry) <= Distance(exit.x, exit.y, entry));
            }
        }
        Assert.Equal(PortalSpawner.entryPortal.position, Play.Player.transform.position);
        Assert.Equal("1", Scenes.levelText.text);

        // The grid sees the wall mesh: the map's border is a wall, the portals stand on open floor.
        Grid grid = Play.Find<Grid>();
        // (-23, -5, -23) falls in tile (2, 2), inside the border; the same point serves below as
        // an unreachable path target.
        Assert.False(grid.NodeFromPosition(new Vector3(-23, -5, -23)).walkable);
        Assert.True(grid.NodeFromPosition(PortalSpawner.entryPortal.position).walkable);
        Assert.True(grid.NodeFromPosition(PortalSpawner.exitPortal.position).walkable);
    }

    [Fact]
    public void TheEditorPreviewDrawsTheMapsTextureOrItsMesh()
    {
        Play.Load("Level");
        MapGenerator generator = Play.Find<MapGenerator>();

        Play.Type("click DrawInEditor");
        // The preview texture lies on the Floor child's material, one pixel per map tile.
        Texture2D texture = (Texture2D)generator.transform.Find("Floor").GetComponent<Renderer>().sharedMaterial.mainTexture;
        Assert.Equal((50, 50), (texture.width, texture.height));
        Assert.Equal(Color.black, texture.GetPixel(0, 0));
        // Uses the same +25 offset as Tile; a portal's tile is drawn grey (red equal to green and
        // above zero), while the wall corner at (0, 0) is black.
        Color portalTile = texture.GetPixel(25 + (int)PortalSpawner.entryPortal.position.x, 25 + (int)PortalSpawner.entryPortal.position.z);
        Assert.True(portalTile.r > 0 && portalTile.r == portalTile.g);

        Mesh before = WallMesh();
        // Play.Set writes the private field by name; after the redraw in mode 1 the wall mesh must
        // be a new object, and the MeshFilter and MeshCollider must share that one mesh.
        Play.Set(generator, "mode", 1);
        Play.Type("click DrawInEditor");
        Assert.NotSame(before, WallMesh());
        Assert.Same(WallMesh(), generator.transform.Find("Mesh").GetComponent<MeshFilter>().sharedMesh);

        // Without a border, a room by the map's edge is joined to the others within the map.
        Play.Set(generator, "borderSize", 0);
        Play.Set(generator, "seed", 122);
        Play.Type("click DrawInEditor");
        // Only checks that a wall mesh is still built with no border and the other seed.
        Assert.NotEmpty(WallMesh().triangles);
    }

    [Fact]
    public void TheLevelIsFilledWithObjectsAwayFromThePortals()
    {
        Play.Load("Level");

        // Each of the nine prefab names is spawned at least once.
        foreach (string name in new[] { "Cannon", "Barrel", "FallDoor", "AcidMachine", "Loot", "Rock", "Crystal", "Plant", "Stalactite" })
        {
            Assert.NotEmpty(Play.Spawned(name));
        }
        // Cannons, acid machines and loot are left out of the distance check; the six kinds listed
        // must lie more than 4.2 from both portals by Distance2D.
        foreach (Transform placed in new[] { "Barrel", "FallDoor", "Rock", "Crystal", "Plant", "Stalactite" }.SelectMany(Play.Spawned))
        {
            Assert.True(Utils.Distance2D(placed.position, PortalSpawner.entryPortal.position) > 4.2f);
            Assert.True(Utils.Distance2D(placed.position, PortalSpawner.exitPortal.position) > 4.2f);
        }
        // Cannons hang on the walls, facing into the cave.
        Transform cannon = Play.Spawned("Cannon")[0];
        // The third argument is a precision: the height must equal -3 to three decimal places.
        Assert.Equal(-3, cannon.position.y, 3);
        // The ray starts 0.1 in front of the cannon and runs 1 unit backward, so a wall on the
        // wall layer must lie behind the cannon within about 0.9 of its position.
        Assert.True(Physics.Raycast(new Ray(cannon.position + cannon.forward * 0.1f, -cannon.forward), out RaycastHit hit, 1f, 1 << Scenes.WallLayer));
    }

    [Fact]
    public void APathLeadsFromPortalToPortalAndNoneIntoAWall()
    {
        Play.Load("Level");
        Vector3[] path = null;
        bool found = false;

        // The callback fires later, so the two locals are only read after the two waited frames.
        RequestManager.RequestPath(PortalSpawner.entryPortal.position, PortalSpawner.exitPortal.position, (waypoints, success) => { path = waypoints; found = success; });
        Play.Type("wait 2");
        Assert.True(found);
        // The last waypoint need only lie within 1.5 of the exit, not on it.
        Assert.True(Vector3.Distance(path.Last(), PortalSpawner.exitPortal.position) < 1.5f);
        Grid grid = Play.Find<Grid>();
        Assert.All(path, waypoint => Assert.True(grid.NodeFromPosition(waypoint).walkable));

        // A target inside the wall must give a failed request with an empty path, not a null one.
        RequestManager.RequestPath(PortalSpawner.entryPortal.position, new Vector3(-23, -5, -23), (waypoints, success) => { path = waypoints; found = success; });
        Play.Type("wait 2");
        Assert.False(found);
        Assert.Empty(path);
    }

    [Fact]
    public void ThePlayerMovesAndAimsTopDown()
    {
        Play.Load("Level");
        Vector3 start = Play.Player.transform.position;
        // A line whose numbers don't read presses nothing.
        Assert.Contains("Unknown here", Play.Log("Movement 1 x", "wait 5"));
        Assert.Equal(start, Play.Player.transform.position);

        // The pointer is set far to the right while the player moves along +x; his facing must
        // turn toward +x and stay level (forward.y exactly 0).
        Play.Type("MousePosition 1900 540", "Movement 1 0", "wait 20");
        Transform player = Play.Player.transform;
        Assert.True(player.position.x > start.x + 0.5f);
        Assert.Equal(start.y, player.position.y);
        Assert.True(player.forward.x > 0.5f && player.forward.y == 0);
        Animator animator = player.GetComponent<Animator>();
        // Moving at full input, the animator's SpeedX and SpeedY form a vector of length 1 to
        // three decimals.
        Assert.Equal(1, new Vector2(animator.GetFloat("SpeedX"), animator.GetFloat("SpeedY")).magnitude, 3);

        // Into a wall: the player stops at it.
        Play.Type("Movement 0 1", "wait 400");
        float stopped = player.position.z;
        Play.Type("wait 20");
        Assert.Equal(stopped, player.position.z, 3);
    }

    [Fact]
    public void TheLevelFlipsToTheSideViewWhereThePlayerJumpsAndLevitates()
    {
        Play.Load("Level");
        // While the player still stands on the entry portal, Flip does nothing.
        Play.Type("Flip");
        Assert.False(FlipManager.flipped);

        Play.WalkOffPortal();
        Transform barrel = Play.Spawned("Barrel")[0];
        Vector3 barrelBefore = barrel.position;
        Transform crystal = Play.Spawned("Crystal")[0];
        Vector3 crystalFacing = crystal.forward;
        Play.Type("Flip");
        Assert.True(FlipManager.flipped);
        Transform player = Play.Player.transform;
        // In the side view the player moves to z = 1, and a placed object's old z becomes its
        // height: a barrel at (x, y, z) goes to (x, z, 1).
        Assert.Equal(1, player.position.z, 3);
        Assert.Equal(new Vector3(barrelBefore.x, barrelBefore.z, 1), barrel.position);
        Assert.Equal(Vector3.up, Play.Find<MapGenerator>().transform.forward);

        // 60 frames let the player land; 10 more must not change his height, which fixes the
        // ground level used below.
        Play.Type("wait 60");
        float ground = player.position.y;
        Play.Type("wait 10");
        Assert.Equal(ground, player.position.y, 3);
        Play.Type("Jump", "wait 8");
        Assert.True(player.position.y > ground + 1);
        // After 60 frames he is back down, so only levitating can lift him above ground + 1 again.
        Play.Type("wait 60", "Levitate", "wait 40");
        Assert.True(player.position.y > ground + 1);

        Play.Type("release Levitate", "Flip");
        Assert.False(FlipManager.flipped);
        // Flipping back puts the player at height -5 and restores the barrel exactly.
        Assert.Equal(-5, player.position.y);
        Assert.Equal(barrelBefore, barrel.position);
        // A stationary object turns back to the way it faced.
        Assert.True(Vector3.Distance(crystalFacing, crystal.forward) < 1e-3f);
        Assert.Equal(Vector3.forward, Play.Find<MapGenerator>().transform.forward);
    }

    [Fact]
    public void TheExitPortalMakesTheNextLevelButNotWhileFlipped()
    {
        Play.Load("Level");
        Play.WalkOffPortal();
        Play.Type("Flip");
        // While flipped, the exit portal must not advance the level.
        Play.Teleport(PortalSpawner.exitPortal.position);
        Assert.Equal(1, LevelManager.levelNumber);

        Play.Type("Flip");
        Mesh firstMesh = WallMesh();
        Transform firstBarrel = Play.Spawned("Barrel")[0];
        GameObject firstExit = PortalSpawner.exitPortal.portalObject;
        Play.Teleport(PortalSpawner.exitPortal.position);
        Play.Type("wait 2");
        Assert.Equal(2, LevelManager.levelNumber);
        Assert.Equal("2", Scenes.levelText.text);
        Assert.NotSame(firstMesh, WallMesh());
        // Both old objects compare equal to null because they were destroyed by the level change.
        Assert.True(firstBarrel == null && firstExit == null);
        Assert.NotEmpty(Play.Spawned("Barrel"));
        // The player is moved to the new entry portal, within 0.2 of it.
        Assert.True(Vector3.Distance(PortalSpawner.entryPortal.position, Play.Player.transform.position) < 0.2f);
        Assert.True(Play.Find<Grid>().NodeFromPosition(PortalSpawner.entryPortal.position).walkable);
    }

    [Fact]
    public void ABarrelGivesAStaffThatThePanelListsAndThePlayerDrops()
    {
        Play.Load("Level");
        Transform barrel = Play.LoneBarrel();
        // Puts the player 1.2 along x from a barrel that has no other barrel near it, close enough
        // for the interaction prompt to show.
        Play.Teleport(barrel.position + new Vector3(1.2f, 0, 0));
        Assert.True(Play.Shown("InteractionImage"));

        Play.Type("Interact", "wait 2", "Stats");
        Assert.True(barrel == null);
        Transform player = Play.Player.transform;
        // Exactly one of the three staff children Staff_1 to Staff_3 must be active after opening
        // the barrel.
        Transform staff = Enumerable.Range(1, 3).Select(i => player.Find("Staff_" + i)).Single(s => s.gameObject.activeSelf);
        Assert.True(Play.Shown("WeaponPanel"));
        PrimaryStats weapon = Play.Get<PrimaryStats>(player.GetComponent<PlayerAttack>(), "primaryItem");
        Assert.Equal(staff.name, weapon.itemName);
        WeaponPanel panel = player.GetComponent<WeaponPanel>();
        Assert.Equal(staff.name, Play.Get<TMPro.TextMeshProUGUI>(panel, "weaponName").text);
        // The panel shows the weapon's damage rounded to a whole number, for example 12.6 as "13".
        Assert.Equal(Mathf.RoundToInt(weapon.damage).ToString(), Play.Get<TMPro.TextMeshProUGUI>(panel, "weaponDamage").text);

        Play.Type("Drop");
        Assert.False(staff.gameObject.activeSelf);
        Assert.False(weapon.hasWeapon);
        Assert.False(Play.Shown("WeaponPanel"));
    }

    [Fact]
    public void AttacksNeedAWeaponAndWaitForTheCooldown()
    {
        Play.Load("Level");
        Play.Type("MousePosition 1900 540", "Attack");
        // Without a weapon, Attack must give no shot.
        Assert.Equal(0, Play.Shots(5));

        Play.OpenBarrel();
        Play.Type("wait 30", "Attack");
        Transform shot = Play.Projectiles().Single();
        // The point 24 units deep under the pointer gives the aim; a dot product above 0.99 allows
        // about 8 degrees between the shot's direction and the aim.
        Vector3 aim = Utils.Direction2D(shot.position, Play.Find<Camera>().ScreenToWorldPoint(new Vector3(1900, 540, 24)));
        Assert.True(Vector3.Dot(shot.GetComponent<Rigidbody>().velocity.normalized, aim) > 0.99f);

        // A press during the cooldown is kept and fires once the cooldown is over.
        Play.Type("Attack");
        // The second press falls within the cooldown, so no shot appears in the next 3 frames but
        // one does within the following 40.
        Assert.Equal(0, Play.Shots(3));
        Assert.Equal(1, Play.Shots(40));

        // In the side view the camera has turned with the map: a shot right of the player flies right, within his plane.
        Play.Type("Flip", "wait 30", "Attack");
        Assert.True(FlipManager.flipped);
        Vector3 velocity = Play.Projectiles().Last().GetComponent<Rigidbody>().velocity;
        // z must stay exactly 0, so the shot keeps to the player's plane in the side view.
        Assert.True(velocity.x > 0 && velocity.z == 0);
    }

    [Fact]
    public void CannonBallsAndEnemyWeaponsHurtThePlayerUntilTheGameIsOver()
    {
        Play.Load("Level");
        PlayerHit player = Play.Player;
        GameObject cannonBall = Play.Get<GameObject>(Play.Find<Cannon>(), "projectilePrefab");

        // A ball moving at speed 1 does no harm; one at speed 5 hurts, is logged as from a cannon
        // ball, and is destroyed.
        GameObject slow = Object.Instantiate(cannonBall);
        slow.transform.position = player.transform.position + Vector3.up;
        slow.GetComponent<Rigidbody>().velocity = new Vector3(1, 0, 0);
        Play.Type("wait 2");
        Assert.Equal(100, player.health);

        GameObject fast = Object.Instantiate(cannonBall);
        fast.transform.position = player.transform.position + Vector3.up;
        fast.GetComponent<Rigidbody>().velocity = new Vector3(5, 0, 0);
        Assert.Contains("From: Cannon ball.", Play.Log("wait 2"));
        Assert.True(player.health < 100);
        Assert.True(fast == null);

        // An enemy's weapon hurts by its stats; a ranged one is used up by the hit.
        float health = player.health;
        GameObject sword = Enemy("EnemyWeapon", ranged: false, player.transform.position);
        GameObject arrow = Enemy("EnemyProjectile", ranged: true, player.transform.position);
        Play.Type("wait 2");
        // Two hits of 15 must take at least 30; the melee weapon survives and the ranged one is
        // destroyed.
        Assert.True(player.health <= health - 2 * 15);
        Assert.True(sword != null);
        Assert.True(arrow == null);
        // The health slider holds health / 100, for example 70 as 0.7.
        Assert.Equal(player.health / 100, Scenes.hp.value, 3);

        // At 1 health a single hit of 15 ends the game, which shows the game-over screen and sets
        // timeScale to 0.
        player.health = 1;
        Enemy("EnemyProjectile", ranged: true, player.transform.position);
        Play.Type("wait 2");
        Assert.True(Play.Shown("GameOverScreen"));
        Assert.Equal(0, Time.timeScale);
    }

    /// <summary>
    /// Builds a bare enemy weapon: a trigger box at the position, tagged as given, carrying
    /// EnemyStats with damage 15.
    /// </summary>
    private static GameObject Enemy(string tag, bool ranged, Vector3 position)
    {
        GameObject weapon = new GameObject(tag) { tag = tag };
        weapon.transform.position = position;
        weapon.AddComponent<BoxCollider>().isTrigger = true;
        EnemyStats stats = ScriptableObject.CreateInstance<EnemyStats>();
        stats.damage = 15;
        stats.ranged = ranged;
        weapon.AddComponent<Weapon>().stats = stats;
        return weapon;
    }

    [Fact]
    public void TrapsFireDropAcidAndTurnWithTheSideView()
    {
        Play.Load("Level");
        // WaitFor waits up to 150 for a cannon ball to appear; one more frame later it must move
        // faster than 5.
        Assert.True(Play.WaitFor(() => Play.Find<CannonProjectile>() != null, 150));
        Play.Type("wait 1");
        Assert.True(Play.Find<CannonProjectile>().GetComponent<Rigidbody>().velocity.magnitude > 5);
        Assert.True(Play.WaitFor(() => Play.Find<Drop>() != null, 150));
        Assert.True(Play.WaitFor(() => Play.Find<DropSplash>() != null, 300));

        // The acid splash burns the player who stands in it.
        Play.Teleport(Play.Find<DropSplash>().transform.position);
        Assert.True(Play.Player.health < 100);

        Transform fallDoor = Play.Spawned("FallDoor")[0];
        Transform stalactite = Play.Spawned("Stalactite")[0];
        // The stalactite's flipped position is taken before the flip; after 40 frames it must have
        // fallen more than 0.1 below that point.
        Vector3 stalactiteFlipped = Utils.FlipPosition(stalactite.position);
        Play.Type("Flip");
        Assert.True(FlipManager.flipped);
        float doorHeight = fallDoor.position.y;
        Play.Type("wait 40");
        Assert.True(fallDoor.position.y < doorHeight - 1);
        // All loot is activated by the flip.
        Assert.True(Play.Spawned("Loot").All(loot => loot.GetComponent<Loot>().activated));
        Assert.True(stalactite.position.y < stalactiteFlipped.y - 0.1f);
    }
}
