// The rules that the jobs rest on, related cases grouped.
using System.Linq;
using UnityEngine;
using Xunit;
using static JobTests;

public class RuleTests
{
    [Fact]
    public void AWalkCostsItsRoundedDistanceAndNoMoreThanIsLeft()
    {
        // From (-1.6, 0) the walk to (-0.9, 0) costs 1 of 4 left; from there (3, 0) is 3.9 away,
        // rounds to 4, exceeds the 3 left, so nothing moves; (2.1, 0) is exactly 3 away and spends
        // the last 3.
        Begin("ui Warrior", "click -1.6 0");
        Assert.Contains("movement 4/6", Screen);
        Assert.Equal("1", Find<TMPro.TMP_Text>("DrawLineMovement/Cost").text);
        Play("click -0.9 0");
        Assert.Contains("movement 3/6", Screen);
        Play("click 3 0");
        Assert.Contains("at (-0.9, 0.0) hp 30/30\nmovement 3/6", Screen);
        Play("click 2.1 0");
        Assert.Contains("at (2.1, 0.0) hp 30/30\nmovement 0/6", Screen);
    }

    [Fact]
    public void ActionPointsAreSpentOnlyWhenThereAreEnoughAndNeverPassFive()
    {
        Begin();
        var points = ActionPointManager.Instance;
        // Asking for 5 with only 4 held returns false and takes nothing, so 4 remain.
        Assert.False(points.TakePoints(5));
        Assert.Contains("action points 4", Screen);
        Assert.True(points.TakePoints(4));
        Assert.Contains("action points 0", Screen);
        // From 0, gaining 3 then 4 gives 7, held at the cap of 5; the extra 1 below also stays at
        // 5.
        points.GetPoints(3);
        points.GetPoints(4);
        Assert.Contains("action points 5", Screen);
        points.GetPoints(1);
        Assert.True(points.TakePoints(5));
    }

    [Fact]
    public void HealthIgnoresNegativesStopsAtDeathAndKeepsItsFloors()
    {
        Begin("ui Warrior");
        var health = Character("Player").MyHealth;
        // Each change is followed by a one-unit wait before the label text is read.
        string After(System.Action change)
        {
            change();
            Play("wait 1");
            return health.Hp.text;
        }
        // A negative attack or heal changes nothing; after a 5 hit, 30 drops to 25.
        Assert.Equal("30/30", After(() => health.OnAttackRpc(-3)));
        Assert.Equal("25/30", After(() => health.OnAttackRpc(5)));
        Assert.Equal("25/30", After(() => health.OnHealRpc(-3)));
        // Maximum hp floors at 1, and raising it by 9 gives 10/10, so hp rises with it.
        Assert.Equal("1/1", After(() => health.ChangeMaxHp(-100)));
        Assert.Equal("10/10", After(() => health.ChangeMaxHp(9)));
        // A 15 hit on 10 stops at 0, and healing after that leaves 0.
        Assert.Equal("0/10", After(() => health.OnAttackRpc(15)));
        Assert.Equal("0/10", After(() => health.OnHealRpc(5)));
    }

    [Fact]
    public void MovementRegeneratesUpToItsMaximumOfAtLeastOne()
    {
        Begin("ui Warrior");
        var movement = Character("Player").MovementManager;
        // 6 - 5 = 1, plus 2 gives 3, plus 10 caps at 6, and lowering the maximum by 10 floors it
        // at 1.
        movement.DecreaseMovement(5);
        movement.RegenerateMovement(2);
        Assert.Contains("movement 3/6", Screen);
        movement.RegenerateMovement(10);
        Assert.Contains("movement 6/6", Screen);
        movement.ChangeMaxMovement(-10);
        Assert.Contains("movement 1/1", Screen);
    }

    [Fact]
    public void ASpellHolderCyclesReadyReadyToFireAndCooldown()
    {
        Begin("ui Warrior", "ui Spell1", "ui Spell1");
        var holder = Find<SpellHolder>("Spell1");
        Assert.Contains("action points 4\nspell bar: Fireball Lvl 1 cooldown 1", Screen);
        Play("ui Spell1");
        Assert.False(holder.CheckIfSpellIsReady());
        // One cooldown step makes a cooldown-1 spell ready again.
        holder.DecreaseCooldown();
        Assert.True(holder.CheckIfSpellIsReady());

        // With cooldown 0 the spell is still ready straight after casting.
        holder.Spell.Cooldown = 0;
        Play("ui Spell1", "ui Spell1");
        Assert.True(holder.CheckIfSpellIsReady());
    }

    [Fact]
    public void AFullSpellBarDropsANewSpell()
    {
        Begin("ui Warrior");
        Bar.AddSpell(Spell(1));
        Bar.AddSpell(Spell(2));
        // The bar already holds four spells, so this fifth one is dropped.
        Bar.AddSpell(new DealValueSpell { Name = "Extra" });
        Assert.Equal(new[] { "Fireball", "Heal", "Frostbolt", "Spark" }, Bar.GetMyListOfSpellsFromSpellBar().Select(s => s.Name));
    }

    [Fact]
    public void AChestWithNoChanceNeverComes()
    {
        Begin("ui Warrior", "ui PowerUp1");
        // With the spawn chance at 0, two full rounds with a second player show no chest.
        TurnbasedManager.Instance.Set("ChanceForTreasureChestToSpawn", 0);
        Play("join Mage", "ui EndTurn", "pass", "ui EndTurn", "pass");
        Assert.DoesNotContain("chest", Screen);
    }
}
