// One short test a job of ../shared/JOBS.md, played as the example plays it: Host builds the
// example's scene and turns the same commands into input.
using System.Linq;
using Fusion;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    static PlayerManager Character(string tag) => GameObject.FindWithTag(tag).GetComponent<PlayerManager>();

    [Fact]
    public void CombatStartsWhenTheSecondPlayerHasPicked()
    {
        Host.Start(1);
        Host.Do("ui Warrior");
        Host.Do("join Mage");

        Assert.Null(GameObject.Find("WaitingForPlayers"));
        Assert.Equal(new[] { 1.3f, 1f }, GameObject.Find("TurnOrder").GetComponentsInChildren<GetImageFromChildObject>().Select(p => p.transform.localScale.y));
        Assert.True(Character("Player").PointAndClickManager.CanAct);
        Assert.NotNull(GameObject.Find("EndTurn"));
        var sent = Host.Runner.SentRpcs.Single(r => r.Method == "CannotActRpc");
        Assert.Equal(Host.Other, sent.To);
        Assert.Equal("Enemy", sent.Target.tag);
    }
}
