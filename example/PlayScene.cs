// The play scene's builder: the PlayManager object and what it finds by tag, as the scene would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Zentabex;

public static partial class Scenes
{
    public static void PlayScene()
    {
        // Unity wakes a loaded scene's objects once all exist: they are made under an inactive holder, woken together, then set free.
        var scene = new GameObject("play");
        scene.SetActive(false);
        // Made under the inactive holder, so PlayUIManager does not wake until the whole scene
        // exists.
        var ui = Held(scene, "PlayUIManager", "PlayUIManager", typeof(PlayUIManager)).GetComponent<PlayUIManager>();
        // Makes 5 equipment, 8 material and 2 instant slots, appended to the lists PlayUIManager
        // holds.
        Slots(ui, ui.equipSlots, 5, SlotType.EquipmentSlot);
        Slots(ui, ui.materialSlots, 8, SlotType.MaterialSlot);
        Slots(ui, ui.instantSlots, 2, SlotType.InstantSlot);
        ui.heartPrefab = Prefab("heart", typeof(HeartImageScript)).GetComponent<HeartImageScript>();
        ui.healthHUD = Prefab("healthHUD", typeof(HealthHUD)).GetComponent<HealthHUD>();
        // The health HUD shares the UI's heart prefab.
        ui.healthHUD.heartPrefab = ui.heartPrefab;
        ui.messageHUD = Prefab("messageHUD", typeof(MessageHUD)).GetComponent<MessageHUD>();
        ui.canvasMessageHUD = Prefab("canvasMessageHUD", typeof(CanvasMessageHudScript)).GetComponent<CanvasMessageHudScript>();
        ui.reviveHeartPrefab = Prefab("reviveHeart", typeof(ReviveHeart)).transform;
        EngineHost.FillBlanks(ui.giveUpOnPauseButton.gameObject.AddComponent<LanguageComponent>());
        // The pause panel is the pause animator's own object, which the blanks filled earlier.
        ui.pausePanel = ui.pauseAnimator.transform;
        ui.pausePanel.gameObject.AddComponent<PausePanel>();
        // Child assigns the craftPanel field by reflection, and the prefabs are set on the result.
        var craft = Child<CraftPanelScript>(ui, "craftPanel");
        craft.craftSlotPrefab = Prefab("craftSlot", typeof(CraftSlotScript)).transform;
        craft.materialPrefab = Prefab("material", typeof(MaterialRequireScript)).transform;
        Held(scene, "CameraController", "CameraController", typeof(CameraController));
        Held(scene, "EventSystem", null, typeof(EventSystem));
        var sun = Held(scene, "Sun", null, typeof(Light)).GetComponent<Light>();
        var terrain = Held(scene, "Terrain", null).transform;
        var objects = Held(scene, "Objects", null).transform;
        var enemies = Held(scene, "Enemies", null).transform;
        var attackGrid = Held(scene, "AttackGrid", null).transform;
        // One object, tagged "PlayManager", carries all seven manager components. Entity and
        // PathRequestManager find it by that tag.
        var go = Held(scene, "PlayManager", "PlayManager", typeof(MapManager), typeof(ObjectPool), typeof(PlayerManager),
            typeof(EnemyManager), typeof(ObjectManager), typeof(InputManager), typeof(PlayManager));
        var pm = go.GetComponent<PlayManager>();
        pm.sun = sun;
        pm.tombStones = new[] { Prefab("tombstone", typeof(Tombstone)).transform };
        pm.statue = Prefab("statue").transform;
        var mm = go.GetComponent<MapManager>();
        mm.pm = pm;
        mm.terrainWrapper = terrain;
        mm.objectsWrapper = objects;
        mm.enemyWrapper = enemies;
        var prm = go.GetComponent<PlayerManager>();
        prm.attackGridWrapper = attackGrid;
        prm.attackGridPrefab = Prefab("attackGridTile");
        prm.reviveEffect = Prefab("reviveEffect").transform;
        // Covers every button under the holder, inactive ones included.
        ClickSounds(scene);
        // Activating the holder wakes all children together.
        scene.SetActive(true);
        var roots = new List<Transform>();
        // The children are copied into a list first, because reparenting while iterating the
        // transform would change the child list mid-loop.
        foreach (Transform t in scene.transform) roots.Add(t);
        roots.ForEach(t => t.SetParent(null));
        // The holder is empty by now, so destroying it removes nothing else.
        UnityEngine.Object.Destroy(scene);
    }

    /// <summary>
    /// Like Root, but parented under the holder and left to the holder's active state.
    /// </summary>
    static GameObject Held(GameObject scene, string name, string tag, params Type[] types)
    {
        var go = new GameObject(name);
        go.transform.SetParent(scene.transform);
        if (tag != null) go.tag = tag;
        foreach (var t in types) EngineHost.FillBlanks(go.AddComponent(t));
        return go;
    }

    static void Slots(PlayUIManager ui, List<SlotScript> slots, int count, SlotType type)
    {
        for (int i = 0; i < count; i++)
        {
            // For example, the first equipment slot is named "EquipmentSlot_0".
            var go = new GameObject(type + "_" + i);
            go.transform.SetParent(ui.transform);
            var s = go.AddComponent<SlotScript>();
            EngineHost.FillBlanks(s);
            // The index and type are set after FillBlanks, so these values are kept.
            s.slotIndex = i;
            s.slotType = type;
            slots.Add(s);
        }
    }
}
