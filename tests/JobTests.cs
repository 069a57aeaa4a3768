// One short test for each thing the scripts let a player do, played as the example plays it:
// Host builds the example's scene and turns the same commands into input.
using System.IO;
using System.Linq;
using Fusion;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Each command goes to Host.Do in order, and the first one that returns false fails the test
    /// with that command's text as the message, so later commands never run.
    /// </summary>
    internal static void Play(params string[] commands)
    {
        foreach (var command in commands) Assert.True(Host.Do(command), command);
    }

    /// <summary>
    /// Starts the host first and only then plays the commands, so every command runs against the
    /// scene Host.Start builds.
    /// </summary>
    internal static void Begin(params string[] commands)
    {
        Host.Start(1);
        Play(commands);
    }

    internal static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Tests pass "Player" for the local character and "Enemy" for the one the second player picks.
    /// </summary>
    internal static PlayerManager Character(string tag) => GameObject.FindWithTag(tag).GetComponent<PlayerManager>();
    /// <summary>
    /// The cast only holds for indices 0 to 3, which TheSpellBarAndTheSpellListKeepTheSpells shows
    /// are exactly the DealValueSpell entries; index 4 is read from TheScene.Spells directly.
    /// </summary>
    internal static DealValueSpell Spell(int index) => (DealValueSpell)TheScene.Spells[index];
    internal static SpellbarManager Bar => Find<SpellbarManager>("SpellBar");
    /// <summary>
    /// A text dump of the host's state, which tests search with Contains rather than compare whole.
    /// </summary>
    internal static string Screen => Host.State();

    /// <summary>
    /// Replaces the spell's combat values, so for example SetValues(0, 100, 3, 3) makes every
    /// Fireball cast at level 1 hit for exactly 3.
    /// </summary>
    internal static void SetValues(int index, int hitChance, int low, int high) =>
        Spell(index).spellCombatObject = new SpellCombatObject { HitChance = hitChance, Values = new Vector2Int(low, high) };

    [Fact]
    public void StartShowsTheClassMenuAndSpawnsTheClassSpawner()
    {
        Host.Start(1);
        Assert.NotNull(GameObject.Find("Canvas/ClassMenu(Clone)/Warrior"));
        // The class spawner's state authority must be the local player.
        Assert.Equal(Host.Local, GameObject.FindWithTag("PlayerClassSpawner").GetComponent<NetworkObject>().StateAuthority);
    }

    [Fact]
    public void ClassSelectionSpawnsTheCharacterForTheLocalPlayer()
    {
        Begin("ui Warrior");
        var warrior = Character("Player");
        Assert.Equal("Warrior", warrior.SpriteOfMe.name);
        Assert.True(warrior.HasStateAuthority);
        Assert.Equal(new Color(0, 1, 0), warrior.transform.GetChild(0).GetComponent<SpriteRenderer>().color);
        // The local health bar sits at x -280, and the local outline is green; in
        // CombatStartsWhenTheSecondPlayerHasPicked the enemy's is red.
        Assert.Equal(-280, warrior.MyHealth.HealthUI.transform.localPosition.x);
        Assert.Equal(new NetworkId[] { warrior.Object }, TurnbasedManager.Instance.NetPlayerTurnOrder);
        Assert.Null(GameObject.Find("ClassMenu(Clone)"));
        Assert.Contains("Player Warrior at (-4.0, 0.0) hp 30/30", Screen);
        Assert.Contains("Wating for players 1/2", Screen);
        // An id with no matching character is accepted into the order but is not shown, so the
        // printed order still lists only Warrior.
        TurnbasedManager.Instance.AddPlayerToTurnOrderRpc(new NetworkId { Raw = 99 });
        Assert.Contains("turn order: Warrior\n", Screen);
    }

    [Fact]
    public void CombatStartsWhenTheSecondPlayerHasPicked()
    {
        Begin("ui Warrior", "join Mage");
        Assert.Null(GameObject.Find("WaitingForPlayers"));
        Assert.Contains("turn order: Warrior (current), Mage\n", Screen);
        Assert.Contains("end turn shown", Screen);
        // Exactly one CannotActRpc is sent, addressed to the other player and targeting the enemy
        // character, since the local Warrior holds the first turn.
        var sent = Host.Runner.SentRpcs.Single(r => r.Method == "CannotActRpc");
        Assert.Equal(Host.Other, sent.To);
        Assert.Equal(Character("Enemy"), sent.Target.GetComponent<PlayerManager>());
        Assert.Equal(new Color(1, 0, 0), Character("Enemy").transform.GetChild(0).GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void TurnsPassAndEachNewRoundRegenerates()
    {
        // Walks, casts Fireball on the enemy at (4, 0), takes a power-up and ends the turn, which
        // passes control to the Mage.
        Begin("ui Warrior", "join Mage", "click -2 0", "ui Spell1", "click 4 0", "ui PowerUp1", "ui EndTurn");
        Assert.Contains("end turn hidden", Screen);
        Assert.False(Character("Player").PointAndClickManager.CanAct);
        Assert.False(Find<SpellHolder>("Spell2").CanClickOnSpellHolder);
        Assert.Contains("turn order: Warrior, Mage (current)", Screen);

        // "pass" returns the turn; the new round refills movement to 6/6 and shows 5 action
        // points, but power-ups only appear after the second full round.
        Play("pass");
        Assert.Contains("movement 6/6\naction points 5\nspell bar: Fireball Lvl 1, ", Screen);
        Assert.Contains("end turn shown", Screen);
        Assert.DoesNotContain("power-ups", Screen);
        Play("ui EndTurn", "pass");
        Assert.Contains("power-ups", Screen);

        // With the enemy removed, ending the turn comes straight back to the Warrior as the only
        // entry.
        TurnbasedManager.Instance.RemovePlayerFromTurnOrder(Character("Enemy").Object);
        Play("ui EndTurn");
        Assert.Contains("end turn shown", Screen);
        Assert.Contains("turn order: Warrior (current)\n", Screen);
    }

    [Fact]
    public void AClickOnTheGroundWalksAndTheLineShowsTheCost()
    {
        Begin("ui Warrior", "click -2 0");
        // From (-4, 0) to (-2, 0) is 2 units, so 6 movement drops to 4.
        Assert.Contains("Player Warrior at (-2.0, 0.0) hp 30/30\nmovement 4/6", Screen);
        var line = Find<LineRenderer>("DrawLineMovement");
        // The point (3, 0) is 5 units away, more than the 4 left, so the character stays and the
        // line turns red with cost "5", drawn from the clicked point back to the character.
        Play("click 3 0");
        Assert.Contains("at (-2.0, 0.0) hp 30/30\nmovement 4/6", Screen);
        Assert.Equal(("5", new Color(1, 0, 0)), (Find<TMPro.TMP_Text>("DrawLineMovement/Cost").text, line.startColor));
        Assert.Equal((new Vector3(3, 0), new Vector3(-2, 0)), (line.GetPosition(0), line.GetPosition(1)));
        // A click while pointing at a spell holder does not walk.
        Play("hover Spell1", "key Mouse0");
        Assert.Contains("movement 4/6", Screen);
        // One unit is within the 4 left, so the line turns green.
        Play("click -3 0");
        Assert.Equal(new Color(0, 1, 0), line.startColor);
    }

    [Fact]
    public void AnAttackSpellPaysFliesAndSendsItsDamage()
    {
        Begin("ui Warrior", "join Mage");
        SetValues(0, 100, 3, 3);
        // Selecting Heal, cancelling with a right click and clicking the enemy spends nothing;
        // Fireball then costs 2, taking the starting 4 action points to 2 and sending damage 3.
        Play("ui Spell2", "rclick", "click 4 0", "ui Spell1", "click 4 0");
        Assert.Equal(new object[] { 3 }, Host.Runner.SentRpcs.Single(r => r.Method == "OnAttackRpc").Args);
        Assert.Contains("action points 2\nspell bar: Fireball Lvl 1 cooldown 1", Screen);
        Assert.Equal("1", Find<TMPro.TMP_Text>("Spell1/Cooldown/CooldownText").text);
        // The flying attack object is gone once its damage is sent.
        Assert.Empty(Object.FindObjectsOfType<SpellAttack>());

        Spell(0).Lvl = 2;
        Play("ui EndTurn", "pass", "ui Spell1", "click 4 0");
        // With the same 3 to 3 range and full hit chance, level 2 sends 5 instead of 3.
        Assert.Equal(new object[] { 5 }, Host.Runner.SentRpcs.Last(r => r.Method == "OnAttackRpc").Args);

        Play("key U", "key U", "ui Spell2", "click -4 0");
        Assert.Contains("action points 1\nspell bar: Fireball Lvl 1 cooldown 1, Heal Lvl 1, ", Screen);

        GameObject.Find("Ground").SetActive(false);
        Play("ui EndTurn", "pass", "click 4 0", "ui Spell1", "click -4 2");
        // With Ground inactive, these clicks leave the Warrior at (-4, 2).
        Assert.Contains("Player Warrior at (-4.0, 2.0)", Screen);
    }

    [Fact]
    public void SlowAndShockTakeFromTheTargetsManagers()
    {
        Begin("ui Warrior", "join Mage");
        // Spell(1) and Spell(2) fill slots Spell3 and Spell4 after Fireball and Heal.
        Bar.AddSpell(Spell(1));
        Bar.AddSpell(Spell(2));
        Play("ui Spell3", "click 4 0");
        // The enemy's movement reads -2 after Spell3 hits it.
        Assert.Equal(-2, Character("Enemy").MovementManager.Movement);
        Play("ui Spell4", "click 4 0");
        Assert.Contains("action points 0", Screen);
    }

    [Fact]
    public void AHealOnOneselfStopsAtTheMaximum()
    {
        // Key K costs the local player 5 hp first, so 25 plus a heal of 8 or 9 would pass 30 and
        // is capped at 30/30.
        Begin("ui Warrior", "key K");
        SetValues(3, 100, 8, 9);
        Play("ui Spell2", "click -4 0");
        Assert.Contains("hp 30/30", Screen);
    }

    [Fact]
    public void HealthFollowsDamageAndHealing()
    {
        // Key K deals 5: hp 25/30, a pop-up of 5 placed one unit above the character's screen
        // point, the slider at 25, and one OnAttackRpc carrying 5, while the enemy keeps 20/20.
        Begin("ui Warrior", "join Mage", "key K");
        Assert.Contains("Player Warrior at (-4.0, 0.0) hp 25/30", Screen);
        Assert.Contains("pop-up 5", Screen);
        var popUp = GameObject.Find("DamagePopUp").transform.position;
        var over = Camera.main.WorldToScreenPoint(new Vector3(-4, 0));
        Assert.Equal(over.x, popUp.x, 3);
        Assert.Equal(over.y + 1, popUp.y, 3);
        Assert.Equal(25, Character("Player").MyHealth.HealthUI.GetComponent<UnityEngine.UI.Slider>().value);
        Assert.Contains("Enemy Mage at (4.0, 0.0) hp 20/20", Screen);
        Assert.Equal(new object[] { 5 }, Host.Runner.SentRpcs.Single(r => r.Method == "OnAttackRpc").Args);
        // Key L brings health back to the maximum.
        Play("key L");
        Assert.Contains("hp 30/30", Screen);
    }

    [Fact]
    public void ActionPointIconsFollowTheDebugKeys()
    {
        Begin("key U");
        Assert.Contains("action points 3", Screen);
        Play("key I");
        Assert.Contains("action points 5", Screen);
    }

    [Fact]
    public void TheMovementBarFollowsRegenerationAndTheMaximum()
    {
        // The walk leaves 4/6 and Space refills to 6/6; A then raises the maximum and current
        // value to 7, and D lowers both back to 6.
        Begin("ui Warrior", "click -2 0", "key Space");
        Assert.Contains("movement 6/6", Screen);
        Play("key A");
        Assert.Contains("movement 7/7", Screen);
        Play("key D");
        Assert.Contains("movement 6/6", Screen);
    }

    [Fact]
    public void PowerUpsOfferThreeSpellsAndPickingAppliesThem()
    {
        Begin("ui Warrior");
        var offers = Find<PowerUpMenu>("PowerUpMenu").PowerUpList;
        // Each offer shows its spell's name in a child called Name; the three names must differ.
        var names = offers.Select(o => Find<TMPro.TMP_Text>(o.gameObject.name + "/Name").text).ToList();
        Assert.Equal(3, names.Distinct().Count());
        Assert.Equal(TheScene.Spells.First(s => s.Name == names[0]).Image, offers[0].GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.Contains("Fireball (Lvl 1 -> 2)", Screen);

        // Spells[4] is not a damage spell; picking it raises hp to 40/40 and closes the menu.
        offers[0].ShowPowerUp(new Spell_And_Lvl(TheScene.Spells[4], 1));
        Play("ui PowerUp1");
        Assert.Contains("hp 40/40", Screen);
        Assert.Null(GameObject.Find("PowerUpMenu"));

        // A level 1 offer of a spell not on the bar puts it in the next free slot, while a level 2
        // offer of Fireball raises its level.
        offers[1].ShowPowerUp(new Spell_And_Lvl(Spell(1), 1));
        offers[1].SelectPowerUp();
        offers[2].ShowPowerUp(new Spell_And_Lvl(Spell(0), 2));
        offers[2].SelectPowerUp();
        Assert.Equal(2, Spell(0).Lvl);
        Assert.Contains("spell bar: Fireball Lvl 2", Screen);
        Assert.Equal("Frostbolt", Find<SpellHolder>("Spell3").Spell.Name);
    }

    [Fact]
    public void PointingAtASpellShowsItsInfo()
    {
        Begin("hover Spell1");
        Assert.Contains("spell info: Fireball Lv 1: Hurls fire at an enemy. cooldown 1 cost 2", Screen);
        // Hovering nothing removes the info panel.
        Play("hover");
        Assert.Null(GameObject.Find("SpellInfo"));
    }

    [Fact]
    public void TheChestComesWithItsChanceAndGivesPowerUps()
    {
        // Console output is captured to check the chest's state-change log line.
        var log = new StringWriter();
        System.Console.SetOut(log);
        Begin("ui Warrior", "ui PowerUp1");
        // A chance of 100 makes the chest appear at (2, -1) when combat starts; clicking it
        // removes it and opens power-ups.
        TurnbasedManager.Instance.Set("ChanceForTreasureChestToSpawn", 100);
        Play("join Mage", "state");
        Assert.Contains("chest at (2.0, -1.0)", Screen);
        Assert.Contains("Chest got state changed to: True", log.ToString());
        Play("click 2 -1");
        Assert.DoesNotContain("chest", Screen);
        Assert.Contains("power-ups", Screen);
    }

    [Fact]
    public void TheSpellBarAndTheSpellListKeepTheSpells()
    {
        Begin("ui Warrior");
        Bar.AddSpell(Spell(1));
        // Adding Fireball again raises it to level 2 instead of adding a second holder, and
        // removing Heal leaves Fireball and Frostbolt.
        Bar.AddSpell(Spell(0));
        Bar.RemoveSpell(Spell(3));
        Assert.Equal(new[] { "Fireball", "Frostbolt" }, Bar.GetMyListOfSpellsFromSpellBar().Select(s => s.Name));
        Assert.Equal(2, Spell(0).Lvl);
        // The offered levels for the first three spells come out 2, 2 and 1, the last being the
        // spell not on the bar.
        Assert.Equal(new[] { 2, 2, 1 }, Bar.ShowPossibleUpgradeSpell(TheScene.Spells.Take(3).ToList()).Select(s => s.lvl));
        Find<SpellHolder>("Spell4").AssignSpell(Spell(2));
        // Assigning a spell sets the holder's image and a current cooldown of 2.
        Assert.Equal((Spell(2).Image, 2f), (Find<UnityEngine.UI.Image>("Spell4").sprite, Find<SpellHolder>("Spell4").currentCooldown));

        var accessor = SpellAccessor.Instance;
        Assert.Equal(TheScene.Spells, accessor.GetAllSpells());
        Assert.Equal(TheScene.Spells.Take(4), accessor.GetAllSpellsByType<DealValueSpell>());
        Assert.Equal(5, accessor.GetRandomSpells(5).Distinct().Count());
        // Escape sets Fireball back to level 1.
        Play("key Escape");
        Assert.Equal(1, Spell(0).Lvl);
    }

    [Fact]
    public void ReloadBuildsSceneZeroAgain()
    {
        Begin("ui Warrior");
        var turns = TurnbasedManager.Instance;
        Play("ui Reload");
        // The old manager compares false once destroyed and a new one exists, the characters are
        // gone, the runner survives and action points are back at 4.
        Assert.False(turns);
        Assert.True(TurnbasedManager.Instance);
        Assert.Empty(Object.FindObjectsOfType<PlayerManager>());
        Assert.True(Host.Runner);
        Assert.Contains("action points 4", Screen);
    }

    [Fact]
    public void EscapeQuitsExceptOnWebGL()
    {
        Begin();
        // On WebGL, Escape does not quit; on Linux it does.
        Application.platform = RuntimePlatform.WebGLPlayer;
        Play("key Escape");
        Application.platform = RuntimePlatform.LinuxPlayer;
        Assert.False(Application.HasQuit);
        Play("key Escape");
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void VisualHelpersDoTheirPart()
    {
        Begin("ui Warrior", "click -4 0");
        var warrior = Character("Player");
        var shadow = warrior.transform.GetChild(1).GetComponent<SpriteRenderer>();
        // Child 1 is a shadow with the character's sprite, drawn at sorting order -1.
        Assert.Equal((warrior.SpriteOfMe.name, -1), (shadow.sprite.name, shadow.sortingOrder));
        var outline = warrior.transform.GetChild(0).GetComponent<Outline>();
        outline.ShowOutline(false);
        Assert.False(outline.GetComponent<SpriteRenderer>().enabled);

        var helper = new GameObject("Helper");
        helper.AddComponent<LineRenderer>();
        var circle = helper.AddComponent<CircleRender>();
        (circle.segments, circle.radius, circle.show) = (4, 2, true);
        helper.AddComponent<FollowObject>().SetTarget(warrior.gameObject);
        var looker = new GameObject("Looker").AddComponent<LookAtMousePos>();
        helper.AddComponent<SingletonObjectSpawner>().Set("SingletonObjects", new System.Collections.Generic.List<GameObject> { warrior.MyHealth.HealthUI })
            .Set("TransformParent", helper.transform);
        helper.AddComponent<DestroyAfterInterval>().Set("interval", 0.5f).Set("DestroyAfterInstantiate", true);
        Play("hover Spell1", "wait 1");
        Assert.Equal(5, helper.GetComponent<LineRenderer>().positionCount);
        Assert.Equal(2 * Mathf.Sin(110 * Mathf.Deg2Rad), helper.GetComponent<LineRenderer>().GetPosition(1).x, 4);
        Assert.Equal(warrior.transform.position, helper.transform.position);
        // The spawned copy is a clone of the health bar, itself already a clone, hence the doubled
        // suffix.
        Assert.Equal("HealthBar(Clone)(Clone)", helper.transform.GetChild(0).gameObject.name);
        Assert.Equal(1, looker.transform.up.x, 4);
        Assert.Equal(Camera.main.WorldToScreenPoint(new Vector3(-4, 0)).x, GameObject.Find("SpellInfo").transform.position.x, 3);
        // After 30 more time units the helper carrying DestroyAfterInterval is destroyed.
        Play("wait 30");
        Assert.False(helper);
    }

    [Fact]
    public unsafe void TheNetworkedTurnOrderKeepsItsIdsFourBytesAnElement()
    {
        Begin("ui Warrior", "join Mage");
        var ids = new NetworkId[] { Character("Player").Object, Character("Enemy").Object };
        Assert.Equal(ids, TurnbasedManager.Instance.NetPlayerTurnOrder);
        TurnbasedManager.Instance.RemovePlayerFromTurnOrder(ids[0]);
        Assert.Equal(ids.Skip(1), TurnbasedManager.Instance.NetPlayerTurnOrder);

        // Finds by reflection the single type in the game's assembly that reads and writes
        // NetworkId elements.
        var readerWriter = (Fusion.Internal.IElementReaderWriter<NetworkId>)System.Activator.CreateInstance(typeof(TurnbasedManager).Assembly
            .GetTypes().Single(t => typeof(Fusion.Internal.IElementReaderWriter<NetworkId>).IsAssignableFrom(t)));
        var buffer = new byte[12];
        fixed (byte* data = buffer)
        {
            // Element 2 at 4 bytes each starts at byte 8, so the first 8 bytes stay zero and
            // 0x01020304 is stored low byte first as 4, 3, 2, 1.
            readerWriter.Write(data, 2, new NetworkId { Raw = 0x01020304 });
            Assert.Equal(0x01020304u, readerWriter.Read(data, 2).Raw);
        }
        Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 4, 3, 2, 1 }, buffer);
        Assert.Equal(1, readerWriter.GetElementWordCount());
    }

    [Fact]
    public void CombatRollsHitWithTheirChanceInTheDamageRange()
    {
        // A fixed seed keeps the roll counts below repeatable.
        Random.InitState(1);
        var spell = new SpellCombatObject { HitChance = 100, Values = new Vector2Int(3, 7) };
        // Over 200 sure hits every value from 3 to 7 appears, so both ends of the range are
        // reachable.
        Assert.Equal(new[] { 3, 4, 5, 6, 7 }, Enumerable.Range(0, 200).Select(_ => CombatCalculator.CombatEffect(spell)).Distinct().OrderBy(d => d));
        spell.HitChance = 0;
        Assert.All(Enumerable.Range(0, 500).Select(_ => CombatCalculator.CombatEffect(spell)), damage => Assert.Equal(0, damage));
        Assert.All(Enumerable.Range(0, 500).Select(_ => CombatCalculator.RollDie(100)), Assert.True);
        // A 30 percent die over 1000 rolls should succeed about 300 times; 250 to 350 allows for
        // spread.
        Assert.InRange(Enumerable.Range(0, 1000).Count(_ => CombatCalculator.RollDie(30)), 250, 350);
    }
}
