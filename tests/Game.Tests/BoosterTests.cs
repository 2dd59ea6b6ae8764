using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BoosterTests
{
    private static IdleBoosterDetails Booster(int timeAdd)
    {
        var setup = ScriptableObject.CreateInstance<BoosterSetup>();
        setup.SaveKey = "WorkFaster";
        setup.TimeAdd = timeAdd;
        return new IdleBoosterDetails { Setup = setup };
    }

    [Fact]
    public void ABoosterCountsDownFromItsSavedStartAcrossARestart()
    {
        TestWorld.Fresh();
        IdleBoosterDetails booster = Booster(300);
        Assert.False(booster.IsActive);

        DateTime start = DateTime.UtcNow.AddSeconds(-120);
        booster.timestamp = start;
        IdleBoosterDetails restarted = Booster(300);

        Assert.True(restarted.IsActive);
        Assert.Equal(180, restarted.TimeLeftFrom(start.AddSeconds(120)).TotalSeconds, 3);
        Assert.Equal(TimeSpan.Zero, restarted.TimeLeftFrom(start.AddSeconds(400)));
    }

    [Fact]
    public void TimeStacksWhileActiveAndStartsAnewOnceExpired()
    {
        TestWorld.Fresh();
        var item = new GameObject("Booster").AddComponent<BoosterItem>();
        item.Details = Booster(300);
        MethodInfo addTime = typeof(BoosterItem).GetMethod("AddTime", BindingFlags.Instance | BindingFlags.NonPublic);

        addTime.Invoke(item, null);
        addTime.Invoke(item, null);
        Assert.InRange(item.Details.TimeLeft.TotalSeconds, 595, 600);

        item.Details.timestamp = DateTime.UtcNow.AddHours(-1);
        addTime.Invoke(item, null);
        Assert.InRange(item.Details.TimeLeft.TotalSeconds, 295, 300);
    }
}
