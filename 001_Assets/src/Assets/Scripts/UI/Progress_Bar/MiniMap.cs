/*
 * Builds a static minimap of the level's rails, tower foundations and resource clickers, and lets
 * a click on it move the battle camera. On Start it gathers world positions into MapTemp records,
 * fits world bounds around the records flagged for bounds, maps each world x/z into the minimap's
 * local x/y rectangle, then instantiates one prefab icon per record type under this transform.
 * Clicker icons are made as a pool sized by the clicker manager's maximum. Command callbacks
 * registered in Awake then give a spawned clicker's id to an icon whose clickerId is -1, and hide
 * icons when that clicker finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniMap : MonoBehaviour
{
    public GameObject miniMapRailSectionPrefab;
    public GameObject miniMapRailSpawnPointRefab;
    public GameObject miniMapTowerPrefab;
    public GameObject miniMapSelectRailPrefab;
    public GameObject miniMapResourceClickerPrefab;
    /// <summary>
    /// Target rectangle in this object's local space; only its x and y are used, and world z is
    /// mapped onto its y.
    /// </summary>
    public Bounds miniMapBounds;
    /// <summary>
    /// Floor for the world bounds' z size, which is the divisor for the vertical scale. Example: if
    /// every point shares one z, the size becomes 2.0 and the ratio is miniMapBounds.size.y / 2.
    /// </summary>
    public float minimumDepthScale = 2.0f;

    /// <summary>
    /// Depth handed to SetIconDepth on each clicker icon.
    /// </summary>
    private int resourceClickerDepth = 8;
    private Bounds worldMapBounds;
    private Transform miniMapStaticParent;
    /// <summary>
    /// Filled in the order rails, then clickers, then towers; element 0 matters because it seeds
    /// the world bounds.
    /// </summary>
    private List<MapTemp> mapTemps;
    /// <summary>
    /// One entry per clicker icon, in creation order; the command callbacks search it.
    /// </summary>
    private List<MiniMapClickerIcon> mapClickerTemps;

    private void Awake()
    {
        {
            miniMapStaticParent = transform;
        }

        // Callbacks are added here and removed in OnDestroy; both sides check Exists, so a missing
        // controller means no clicker updates.
        if (SingletonMonobehavior<CommandController>.Exists)
        {
            SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.ResourceClickerSpawned, onResourceClickerSpawned);
            SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.ClickerFinished, onResourceClickerFinished);
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        var extents = miniMapBounds.extents;
        var xSize = extents.x * transform.lossyScale.x;
        var ySize = extents.y * transform.lossyScale.y;
        var center = transform.position + miniMapBounds.center * transform.lossyScale.y;

        Utils.GizmosDrawWireRectangle(center, xSize, ySize, transform.forward, 0);
    }

    public void OnDestroy()
    {
        if (SingletonMonobehavior<CommandController>.Exists)
        {
            SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.ResourceClickerSpawned, onResourceClickerSpawned);
            SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.ClickerFinished, onResourceClickerFinished);
        }
    }

    private void Start()
    {
        initMapDataPoints();
        calculateWorldMapBounds();
        calculateMiniMapPositions();
        generateMapIcons();
    }

    /// <summary>
    /// Converts a horizontal click position into a rail percentage for the battle camera; without a
    /// BoxCollider the click does nothing.
    /// </summary>
    public void onClick()
    {
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if (boxCollider == null)
        {
            return;
        }
        var clickPercentage = UICamera.currentTouch.pos.x / Screen.width;
        var boxSize = boxCollider.size;
        // Collider width as a fraction of a 1920-wide reference. Example: width 960 gives 0.5; a
        // click at 0.75 of the screen gives |0.75 - 0.5| / 0.5 = 0.5.
        var xSize = boxSize.x / 1920f;
        var realPercentage = Mathf.Abs(clickPercentage - xSize) / xSize;

        var cameraRail = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera();
        if (cameraRail != null)
        {
            cameraRail.AutoMoveToPercent(realPercentage, null, false);
        }
    }

    /// <summary>
    /// The lists must exist before calculateWorldMapBounds, which reads mapTemps[0].
    /// </summary>
    private void initMapDataPoints()
    {
        mapTemps = new List<MapTemp>();
        mapClickerTemps = new List<MiniMapClickerIcon>();
        createRailTemps();
        createClickerTemps();
        createTowerTemps();
    }

    private void createRailTemps()
    {
        RailManager railManager = SingletonMonobehavior<RailManager>.Instance;
        int railNumber = railManager.GetNumberOfRails();
        for (int i = 0; i < railNumber; i++)
        {
            EntityRail currRail = railManager.GetRailFromId(i);
            if (currRail == null)
            {
                continue;
            }

            // A rail with at least one visual point gets a select marker at its first point, as
            // well as a section record there.
            if (currRail.VisualPointCount > 0)
            {
                RailPoint railPoint = currRail.GetVisualPoint(0);
                MapSelectRail startPoint = new MapSelectRail { railPoint = railPoint, worldPos = railPoint.railPosition.closestPosOnRail };
                if (railPoint.ignoreForMiniMap)
                {
                    startPoint.useForBounds = false;
                }
                mapTemps.Add(startPoint);
            }
            // Chains each section to the following one; the last stays null and
            // generateRailSection skips it, so N visual points give N-1 segment icons.
            PointRailSection prevRailSection = null;
            for (int j = 0; j < currRail.VisualPointCount; j++)
            {
                RailPoint railPoint = currRail.GetVisualPoint(j);
                PointRailSection currRailSection = new PointRailSection
                {
                    worldPos = railPoint.railPosition.closestPosOnRail,
                    nextPoint = null,
                    railPoint = railPoint
                };
                if (prevRailSection != null)
                {
                    prevRailSection.nextPoint = currRailSection;
                }
                if (railPoint.ignoreForMiniMap)
                {
                    currRailSection.useForBounds = false;
                }
                mapTemps.Add(currRailSection);
                // A visual point that is a RailSpawnPoint also gets its own MapSpawnPoint record
                // at the same position.
                var railSpawnPoint = railPoint as RailSpawnPoint;
                if (railSpawnPoint != null)
                {
                    MapSpawnPoint spawnPoint = new MapSpawnPoint { railPoint = railSpawnPoint, worldPos = railSpawnPoint.railPosition.closestPosOnRail };
                    if (railSpawnPoint.ignoreForMiniMap)
                    {
                        spawnPoint.useForBounds = false;
                    }
                    mapTemps.Add(spawnPoint);
                }
                prevRailSection = currRailSection;
            }
        }
    }

    private void createTowerTemps()
    {
        TowerFoundationMap towerFoundationMap = SingletonMonobehavior<BattleManager>.Instance.GetTowerMap();
        int foundationCount = towerFoundationMap.NumberOfFoundations;
        for (int i = 0; i < foundationCount; i++)
        {
            TowerFoundation currFoundation = towerFoundationMap.GetFoundation(i);
            if (currFoundation == null)
            {
                continue;
            }

            MapTower miniMapTower = new MapTower { towerFoundation = currFoundation, worldPos = currFoundation.gameObject.transform.position };
            mapTemps.Add(miniMapTower);
        }
    }

    private void createClickerTemps()
    {
        // Without a clicker manager no clicker records or icons are made, and the command
        // callbacks then find nothing to update.
        if (SingletonMonobehavior<ResourceClickerManager>.Instance == null)
        {
            return;
        }
        int numberOfClickers = SingletonMonobehavior<ResourceClickerManager>.Instance.maxNumberOfClickers;
        for (int i = 0; i < numberOfClickers; i++)
        {
            // Placeholders at the world origin; excluding them from bounds keeps them from
            // stretching the map.
            MapClicker miniMapTower = new MapClicker { worldPos = Vector3.zero, useForBounds = false };
            mapTemps.Add(miniMapTower);
        }
    }

    private void onResourceClickerSpawned(Command aCommand)
    {
        var clickerCommand = aCommand as CommandResourceClickerSpawned;
        if (clickerCommand == null)
        {
            return;
        }
        // Only the first icon whose clickerId is -1 takes the id; if none is, the spawn is
        // ignored.
        for (var i = 0; i < mapClickerTemps.Count; i++)
        {
            if (mapClickerTemps[i].clickerId == -1)
            {
                mapClickerTemps[i].UpdateResourceClickers(clickerCommand.clickerId);
                return;
            }
        }
    }

    private void onResourceClickerFinished(Command aCommand)
    {
        var clickerCommand = aCommand as CommandResourceClickerFinished;
        if (clickerCommand == null)
        {
            return;
        }
        // Every icon carrying the finished id is hidden, not only the first.
        for (var i = 0; i < mapClickerTemps.Count; i++)
        {
            if (mapClickerTemps[i].clickerId == clickerCommand.clickerId)
            {
                mapClickerTemps[i].HideIcon();
            }
        }
    }

    private void calculateWorldMapBounds()
    {
        // Needs a non-empty mapTemps; element 0 seeds the bounds whatever its useForBounds flag,
        // and the loop starts at 1.
        var point = mapTemps[0].worldPos;
        var bounds = new Bounds(point, Vector3.zero);
        for (var i = 1; i < mapTemps.Count; ++i)
        {
            var mapPoint = mapTemps[i];
            if (mapPoint.useForBounds)
            {
                bounds.Encapsulate(mapPoint.worldPos);
            }
        }
        if (bounds.size.z < minimumDepthScale)
        {
            bounds.size = new Vector3(bounds.size.x, bounds.size.y, minimumDepthScale);
        }
        worldMapBounds = bounds;
    }

    private void calculateMiniMapPositions()
    {
        // World x maps to minimap x, and world z to minimap y; the y ratio is 1 because world
        // height is dropped below. Example: world size x 100 and minimap size x 800 give an x
        // ratio of 8.
        Vector3 scaleRatios = new Vector3
        {
            x = miniMapBounds.size.x / worldMapBounds.size.x,
            y = 1.0f,
            z = miniMapBounds.size.y / worldMapBounds.size.z
        };

        for (var i = 0; i < mapTemps.Count; ++i)
        {
            var mapPoint = mapTemps[i];
            var mapPosition = mapPoint.worldPos;
            // Trace with world center (50,0,5) and ratios (8,1,4): point (60,3,10) becomes
            // (10,3,5), scales to (80,3,20), then the two lines below make it (80,20,0), and the
            // minimap center is added.
            mapPosition -= worldMapBounds.center;
            mapPosition.Scale(scaleRatios);
            mapPosition.y = mapPosition.z;
            mapPosition.z = 0;
            mapPosition += miniMapBounds.center;
            mapPoint.uiPos = mapPosition;
        }
    }

    private void generateMapIcons()
    {
        // The record classes are sibling subclasses, so a record matches at most one branch.
        for (var i = 0; i < mapTemps.Count; i++)
        {
            var miniMapObject = mapTemps[i];
            var section = miniMapObject as PointRailSection;
            if (section != null)
            {
                generateRailSection(section);
            }
            var mapSelectRail = miniMapObject as MapSelectRail;
            if (mapSelectRail != null)
            {
                generateSelectRail(mapSelectRail);
            }
            var mapClicker = miniMapObject as MapClicker;
            if (mapClicker != null)
            {
                generateResourceClicker(mapClicker);
            }
            var tower = miniMapObject as MapTower;
            if (tower != null)
            {
                generateTower(tower);
            }
        }
    }

    /// <summary>
    /// Draws one segment from this section to the next, carrying both points' visual percents along
    /// the rail.
    /// </summary>
    private void generateRailSection(PointRailSection aMapObject)
    {
        var nextPoint = aMapObject.nextPoint;
        if (nextPoint == null)
        {
            return;
        }
        var newIcon = Instantiate(miniMapRailSectionPrefab) as GameObject;
        if (newIcon == null)
        {
            Debug.LogError("Failed to create rail section");
            return;
        }
        var sectionIcon = newIcon.GetComponent<MiniMapRailSection>();
        if (sectionIcon == null)
        {
            Debug.LogError("Rail Section prefab lacks the correct component");
            return;
        }

        var railTrans = sectionIcon.trans;
        // Parented to this transform and reset, so the uiPos values given to SetSection are in the
        // minimap's local space.
        railTrans.parent = miniMapStaticParent;
        railTrans.localPosition = Vector3.zero;
        railTrans.localScale = Vector3.one;

        var startPos = aMapObject.uiPos;
        var endPos = nextPoint.uiPos;
        var startPercent = aMapObject.railPoint.VisualPercent;
        var endPercent = nextPoint.railPoint.VisualPercent;
        // The rail is looked up again by the id stored on the start point's rail position.
        var currRail = SingletonMonobehavior<RailManager>.Instance.GetRailFromId(aMapObject.railPoint.railPosition.railId);
        sectionIcon.SetSection(startPos, endPos, startPercent, endPercent, currRail);
    }

    private void generateRailSpawnPoint(MapSpawnPoint aMapObject)
    {
        var newIcon = Instantiate(miniMapRailSpawnPointRefab) as GameObject;
        if (newIcon == null)
        {
            Debug.LogError("Failed to create rail spawn point");
            return;
        }

        var spawnPoint = newIcon.transform;
        spawnPoint.parent = miniMapStaticParent;
        spawnPoint.localPosition = aMapObject.uiPos;
        spawnPoint.localScale = Vector3.one;
    }

    private void generateTower(MapTower aMapObject)
    {
        var newIcon = Instantiate(miniMapTowerPrefab) as GameObject;
        if (newIcon == null)
        {
            Debug.LogError("Failed to create map tower");
            return;
        }

        var towerMapObject = newIcon.transform;
        towerMapObject.parent = miniMapStaticParent;
        towerMapObject.localPosition = aMapObject.uiPos;
        towerMapObject.localScale = Vector3.one;

        // The tower icon is tied to its foundation.
        TowerProgressBarIcon towerProgressBar = newIcon.GetComponent<TowerProgressBarIcon>();
        towerProgressBar.AssignFoundation(aMapObject.towerFoundation);
    }

    private void generateSelectRail(MapSelectRail aMapObject)
    {
        var newIcon = Instantiate(miniMapSelectRailPrefab) as GameObject;
        if (newIcon == null)
        {
            Debug.LogError("Failed to create map track");
            return;
        }

        var trackMapObject = newIcon.transform;
        trackMapObject.parent = miniMapStaticParent;
        trackMapObject.localPosition = aMapObject.uiPos;
        trackMapObject.localScale = Vector3.one;

        // The select icon stores the id of the rail whose first point it marks.
        MiniMapRailSelectIcon selectRailIcon = newIcon.GetComponent<MiniMapRailSelectIcon>();
        selectRailIcon.SetRail(aMapObject.railPoint.railPosition.railId);
    }

    private void generateResourceClicker(MapClicker aMapClicker)
    {
        var newIcon = Instantiate(miniMapResourceClickerPrefab) as GameObject;
        if (newIcon == null)
        {
            Debug.LogError("Failed to create map track");
            return;
        }

        var clickerTrans = newIcon.transform;
        clickerTrans.parent = miniMapStaticParent;
        clickerTrans.localPosition = aMapClicker.uiPos;
        clickerTrans.localScale = Vector3.one;

        // Each clicker icon receives both rectangles and the minimap's half-width, and joins the
        // pool the spawn and finish callbacks search.
        var clickerMapObj = newIcon.GetComponent<MiniMapClickerIcon>();
        clickerMapObj.miniMapBounds = miniMapBounds;
        clickerMapObj.miniMapXOffset = miniMapBounds.extents.x;
        clickerMapObj.worldMapBounds = worldMapBounds;
        clickerMapObj.SetIconDepth(resourceClickerDepth);
        mapClickerTemps.Add(clickerMapObj);
    }

    /// <summary>
    /// worldPos is filled when records are created and uiPos by calculateMiniMapPositions;
    /// useForBounds is true unless the point is marked to be ignored, or the record is a clicker.
    /// </summary>
    private class MapTemp
    {
        public Vector3 uiPos;
        public Vector3 worldPos;
        public bool useForBounds = true;
    }

    private class MapSpawnPoint : MapTemp
    {
        public RailSpawnPoint railPoint;
    }

    private class PointRailSection : MapTemp
    {
        public RailPoint railPoint;
        /// <summary>
        /// Null for the last visual point of a rail.
        /// </summary>
        public PointRailSection nextPoint;
    }

    private class MapTower : MapTemp
    {
        public TowerFoundation towerFoundation;
    }

    private class MapSelectRail : MapTemp
    {
        public RailPoint railPoint;
    }

    private class MapClicker : MapTemp
    {
    }

}
