// Scene 0, built as its scene file would build it: the objects that the scripts look up by name and
// tag, wired with Serialized.Set. The runner's object and the assets (prefabs under an inactive
// object, spells, classes) are made once and outlive a reload. Art is blank placeholders.
using System.Collections.Generic;
using System.Linq;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class TheScene
{
    /// <summary>
    /// Set once by BuildRunnerAndAssets. Build tests it with Unity's bool conversion, so after
    /// Engine.Reset has destroyed it, the runner and all assets are made again.
    /// </summary>
    public static NetworkRunner Runner;
    /// <summary>
    /// Host's join command looks a class up here by its name.
    /// </summary>
    public static List<ClassOS> Classes;
    public static List<RawSpell> Spells;
    /// <summary>
    /// Asset objects that each Build wires into the new TurnbasedManager, and that each character
    /// uses; they live under the inactive Assets object.
    /// </summary>
    static GameObject classMenu, healthBar, portrait;

    /// <summary>
    /// Called on each load of scene 0. Every scene object is remade, while the runner and assets
    /// are reused for as long as the runner is alive.
    /// </summary>
    public static void Build()
    {
        if (!Runner) BuildRunnerAndAssets();
        var camera = Make("Main Camera", tag: "MainCamera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        Make("Ground").AddComponent<CircleCollider2D>().radius = 20;
        var canvas = Make("Canvas", tag: "MyUICanvas").transform;
        canvas.position = new Vector3(640, 360); // an overlay canvas sits at the screen's centre, in pixels

        // Made inactive, so Find and Host.State do not see the popup until something activates it.
        var info = Make("SpellInfo", canvas, active: false);
        info.AddComponent<UIFollowMouse>();
        // Each Set writes a field by name through reflection and throws MissingFieldException when
        // no such field exists, so these strings must match the scripts' field names.
        var infoPopup = info.AddComponent<SpellInfoPopup>().Set("SpellName", Text("SpellName", info.transform))
            .Set("SpellDescription", Text("SpellDescription", info.transform)).Set("CooldownValue", Text("CooldownValue", info.transform))
            .Set("ActionPointsList", Icons("Cost", info.transform).Select(i => i.gameObject).ToList());

        var bar = Make("SpellBar", canvas, "SpellBar");
        bar.AddComponent<NetworkObject>();
        var holders = new List<SpellHolder>();
        for (int i = 1; i <= 4; i++)
        {
            var slot = Make("Spell" + i, bar.transform);
            slot.AddComponent<Image>();
            slot.AddComponent<Button>();
            var holder = slot.AddComponent<SpellHolder>();
            // Slot 1 holds Fireball and slot 2 Heal (Spells[0] and Spells[3]). Slots 3 and 4 start
            // null, which Host.State prints as empty.
            holder.Spell = (ActivatableSpell)(i == 1 ? Spells[0] : i == 2 ? Spells[3] : null);
            var cooldown = Make("Cooldown", slot.transform);
            holder.spellDownUI = cooldown.AddComponent<CoolDownUI>();
            holder.spellDownUI.cooldownSlider = cooldown.AddComponent<Slider>();
            holder.spellDownUI.cooldownText = Text("CooldownText", cooldown.transform);
            holder.spellDownUI.spellHolder = holder;
            var spellEvent = new SpellEvent();
            // Each slot's SpellEvent calls CastTheSpell on that slot's own holder.
            spellEvent.AddPersistentListener(holder, nameof(SpellHolder.CastTheSpell));
            holders.Add(holder.Set("SpellInfoPopup", infoPopup).Set("SpellEvent", spellEvent));
        }
        var spellbar = bar.AddComponent<SpellbarManager>();
        spellbar.spellHolderList = holders;

        var points = Make("ActionPoints", canvas, "ActionPoints");
        // Five point icons, Point1 to Point5; Host.State reports how many of them are active.
        points.AddComponent<ActionPointManager>().Set("actionpoints", Icons("Point", points.transform));
        var movement = Make("MovementBar", canvas, "MovementBar");
        movement.AddComponent<Slider>();
        // The returned text component is not kept; it is reached later through its place under
        // MovementBar.
        Text("MovementText", movement.transform);
        var line = Make("DrawLineMovement", canvas, "DrawLineMovement");
        line.AddComponent<LineRenderer>();
        var drawLine = line.AddComponent<DrawLine>().Set("MovementCostIndicator", Text("Cost", line.transform));
        (drawLine.red, drawLine.green) = (new Color(1, 0, 0), new Color(0, 1, 0));
        var popUp = Make("DamagePopUp", canvas, "DamagePopUp");
        popUp.AddComponent<TextMeshProUGUI>();
        popUp.AddComponent<Animation>();
        popUp.AddComponent<UIPopOpEffect>().Set("target", camera.transform).Set("offset", new Vector2(0, 1));
        var waiting = Make("WaitingForPlayers", canvas);
        var turnOrder = Make("TurnOrder", canvas);

        var menu = Make("PowerUpMenu", canvas);
        var offers = new List<PowerUp>();
        for (int i = 1; i <= 3; i++)
        {
            var slot = Make("PowerUp" + i, menu.transform);
            var offer = slot.AddComponent<PowerUp>().Set("SpellIcon", slot.AddComponent<Image>()).Set("Name", Text("Name", slot.transform))
                .Set("Description", Text("Description", slot.transform)).Set("Lvl", Text("Lvl", slot.transform));
            // Listeners are added in this order: SelectPowerUp with no argument, then SetActive on
            // the menu with false, which hides it.
            AddButton(slot, (offer, nameof(PowerUp.SelectPowerUp), null), (menu, nameof(GameObject.SetActive), false));
            offers.Add(offer);
        }
        menu.AddComponent<PowerUpMenu>().PowerUpList = offers;
        var powerUps = Make("PowerUps", canvas).AddComponent<PowerUpManager>().Set("SpellbarManager", spellbar);
        (powerUps.PowerUpMenu, powerUps.CanvasParent) = (menu, canvas);
        // The button's target lives on the runner's object, which Build does not remake, so one
        // ReloadLvl serves every scene load.
        AddButton(Make("Reload", canvas), (Runner.GetComponent<ReloadLvl>(), nameof(ReloadLvl.ReLoadLevel), null));

        // ToList gives SpellAccessor its own list, so changes to that list do not reach Spells.
        Make("SpellAccessor").AddComponent<SpellAccessor>().Set("spells", Spells.ToList());
        var chestSpawner = Make("TreasureChestSpawner");
        chestSpawner.AddComponent<NetworkObject>();
        // The chest is inactive, but its parent is active, so the runner's scene attach still
        // gives it an Id. State lists it only once it is active.
        var chest = Make("TreasureChest", chestSpawner.transform, active: false);
        chest.AddComponent<NetworkObject>();
        chest.AddComponent<SpriteRenderer>().sprite = Art("Chest");
        chest.AddComponent<CircleCollider2D>().isTrigger = true;
        var spawner = chestSpawner.AddComponent<TreasureChestSpawner>()
            .Set("TreasureChest", chest.AddComponent<TreasureChest>().Set("powerUpManager", powerUps));
        // The chest and its spawner point at each other, so this second link can only be set after
        // the spawner exists.
        chest.GetComponent<TreasureChest>().Set("spawner", spawner);

        var manager = Make("TurnbasedManager");
        manager.AddComponent<NetworkObject>();
        // PlayerTurnOrder starts as an empty list. portrait and classMenu come from
        // BuildRunnerAndAssets, so the same objects serve every reload.
        var turnbased = manager.AddComponent<TurnbasedManager>().Set("PlayerTurnOrder", new List<GameObject>())
            .Set("MaxAllowedPlayerCount", 2).Set("ChanceForTreasureChestToSpawn", 30).Set("WaitingForPlayersUI", waiting)
            .Set("PowerUpUI", menu).Set("WaitingForPlayersText", Text("WaitingText", waiting.transform))
            .Set("TurnOrderUI_Parent", turnOrder).Set("UI_PlayerTurn", portrait).Set("TreasureChestSpawner", spawner)
            .Set("ClassSelectionMenu", classMenu);
        // EndTurn is made after the manager so its button can target NextTurnRpc; the manager is
        // then given the object.
        var endTurn = AddButton(Make("EndTurn", canvas, "EndTurn"), (turnbased, nameof(TurnbasedManager.NextTurnRpc), null));
        turnbased.Set("EndTurnUI", endTurn);
    }

    /// <summary>
    /// Runs only when no live runner exists. Nothing under the inactive Assets object wakes, and
    /// the runner's scene attach skips its network objects; they serve only as originals to clone.
    /// </summary>
    static void BuildRunnerAndAssets()
    {
        var runner = Make("Runner");
        Runner = runner.AddComponent<NetworkRunner>();
        var assets = Make("Assets", runner.transform, active: false).transform;
        healthBar = Make("HealthBar", assets);
        healthBar.AddComponent<Slider>();
        Text("HpText", healthBar.transform);
        portrait = Make("TurnPortrait", assets);
        portrait.AddComponent<GetImageFromChildObject>().Set("ChildIndex", 0);
        Make("Portrait", portrait.transform).AddComponent<Image>();

        // Order matters, because Build puts Spells[0] and Spells[3] in the spell bar.
        Spells = new List<RawSpell>
        {
            Spell("Fireball", "Hurls fire at an enemy.", 2, 1, 80, new Vector2Int(3, 7), "None", true, "Enemy", assets),
            Spell("Frostbolt", "Chills an enemy: 2 movement off.", 2, 2, 80, new Vector2Int(2, 4), "Slow", true, "Enemy", assets),
            Spell("Spark", "Shocks an enemy: 1 action point off.", 1, 2, 90, new Vector2Int(1, 3), "Shock", true, "Enemy", assets),
            Spell("Heal", "Heals yourself.", 2, 2, 100, new Vector2Int(4, 8), "None", false, "Player", assets),
            new HealthPowerUp { name = "Health Boost", Name = "Health Boost", Description = "10 more maximum health.", Lvl = 1, Image = Art("Health Boost"), Health = 10 },
        };
        // Warrior has 30 health and 6 movement and spawns at (-4, 0); Mage has 20 health and 4
        // movement and spawns at (4, 0).
        Classes = new List<ClassOS> { Class("Warrior", 30, 6, new Vector2(-4, 0), assets), Class("Mage", 20, 4, new Vector2(4, 0), assets) };

        var classSpawner = Make("PlayerClassSpawner", assets, "PlayerClassSpawner");
        classSpawner.AddComponent<NetworkObject>();
        classSpawner.AddComponent<PlayerClassSpawner>();
        classMenu = Make("ClassMenu", assets);
        var playerSpawner = classMenu.AddComponent<PlayerSpawner>();
        foreach (var c in Classes)
            AddButton(Make(c.name, classMenu.transform), (playerSpawner, nameof(PlayerSpawner.SpawnPlayer), c), (classMenu, nameof(GameObject.SetActive), false));

        // These components sit on the runner's object, so they outlive a reload along with it.
        runner.AddComponent<ClassSelectionMenuSpawner>().Set("ClassSelectionMenu", classMenu);
        runner.AddComponent<SpawnObjectOnPlayerSpawn>().Set("MyGameObject", classSpawner);
        runner.AddComponent<ReloadLvl>();
        runner.AddComponent<CloseApp>();
    }

    /// <summary>
    /// Every spell starts at level 1 with range 8. Its spell object is a prefab under Assets that
    /// moves at 15, has a 0.3-radius trigger, and gets a DestroyAfterInterval with interval 3.
    /// Host's Settle keeps running frames while such an object exists.
    /// </summary>
    static DealValueSpell Spell(string name, string description, int cost, int cooldown, int hitChance, Vector2Int values,
        string effect, bool flies, string tagToHit, Transform assets)
    {
        var spell = new DealValueSpell
        {
            name = name, Name = name, Description = description, Lvl = 1, Image = Art(name), ActionCost = cost, Cooldown = cooldown, range = 8,
            spellCombatObject = new SpellCombatObject { HitChance = hitChance, Values = values },
        };
        // SpellObject and obj hold the same prefab.
        var obj = spell.SpellObject = Make(name + "Object", assets);
        obj.AddComponent<NetworkObject>();
        obj.AddComponent<SpellAttack>().Set("DealValueSpell", spell).Set("MySpellEffect", effect).Set("ShouldItMove", flies).Set("tagToHit", tagToHit);
        obj.AddComponent<MoveGameObject>().Set("MoveSpeed", 15f);
        var collider = obj.AddComponent<CircleCollider2D>();
        (collider.isTrigger, collider.radius) = (true, 0.3f);
        obj.AddComponent<DestroyAfterInterval>().Set("interval", 3f).Set("DestroyAfterInstantiate", true);
        return spell;
    }

    /// <summary>
    /// Builds one character prefab under Assets. Every class shares the single healthBar asset as
    /// its HealthUI.
    /// </summary>
    static ClassOS Class(string name, int health, int movement, Vector2 spawnPosition, Transform assets)
    {
        var character = Make(name, assets);
        var outline = Make("Outline", character.transform);
        outline.AddComponent<SpriteRenderer>();
        var colours = outline.AddComponent<Outline>().Set("scale", 1.2f).Set("isVisible", true);
        (colours.Friend, colours.Foe) = (new Color(0, 1, 0), new Color(1, 0, 0));
        character.AddComponent<NetworkObject>();
        character.AddComponent<SpriteRenderer>().sprite = Art(name);
        var player = character.AddComponent<PlayerManager>();
        player.SpriteOfMe = Art(name);
        // Set returns the Health component, so HealthUI is assigned on that component.
        character.AddComponent<Health>().Set("playerManager", player).Set("Networked_maxHp", health).HealthUI = healthBar;
        character.AddComponent<MovementManager>().MaxMovement = movement;
        character.AddComponent<PointAndClickManager>().DrawMovementLine = true;
        character.AddComponent<MoveGameObject>().Set("MoveSpeed", 10f);
        character.AddComponent<CircleCollider2D>();
        character.AddComponent<DropSpriteShadow>().Set("ShadowOffset", new Vector2(0.1f, -0.2f)).Set("scale", new Vector2(1, 0.5f));
        return new ClassOS { name = name, playerObj = character, spawnPosition = spawnPosition };
    }

    /// <summary>
    /// A new GameObject starts as a root, and SetParent with false keeps its local position at zero
    /// under the parent. Making it inactive here, before any component is added, keeps AddComponent
    /// from waking those components.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", bool active = true)
    {
        var obj = new GameObject(name) { tag = tag };
        if (parent) obj.transform.SetParent(parent, false);
        obj.SetActive(active);
        return obj;
    }

    /// <summary>
    /// Returns the GameObject, not the Button; listeners are added in the order given.
    /// </summary>
    static GameObject AddButton(GameObject obj, params (Object target, string method, object argument)[] calls)
    {
        var button = obj.AddComponent<Button>();
        foreach (var (target, method, argument) in calls) button.onClick.AddPersistentListener(target, method, argument);
        return obj;
    }

    static TextMeshProUGUI Text(string name, Transform parent) => Make(name, parent).AddComponent<TextMeshProUGUI>();
    /// <summary>
    /// Always five children, named name1 to name5.
    /// </summary>
    static List<Image> Icons(string name, Transform parent) => Enumerable.Range(1, 5).Select(i => Make(name + i, parent).AddComponent<Image>()).ToList();
    /// <summary>
    /// A blank sprite that carries only a name, which Host.State prints.
    /// </summary>
    static Sprite Art(string name) => new() { name = name };
}
