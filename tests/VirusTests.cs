using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class VirusTests
{
    static Virus virus(string name, float x)
    {
        GameObject hand = new GameObject(name + "Hand");
        hand.transform.position = new Vector3(x, 1, 0);
        GameObject go = new GameObject(name);
        go.transform.position = hand.transform.position;
        go.AddComponent<Rigidbody>();
        go.AddComponent<Collider>().radius = 0.05f;
        Virus virus = go.AddComponent<Virus>();
        virus.hand = hand.transform;
        return virus;
    }

    [Fact]
    public void VirusesFollowTheirHandsAndRaiseOneHitWhenTheyTouch()
    {
        Engine.reset();
        Virus left = virus("Left", -1), right = virus("Right", 1);
        int hits = 0;
        left.OnHitOtherVirus += () => hits++;
        Engine.run(0.1f);
        left.hand.position = new Vector3(0, 1, 0);
        right.hand.position = new Vector3(0.05f, 1, 0);
        Engine.run(0.5f);
        Assert.Equal(new Vector3(0, 1, 0), left.transform.position);
        Assert.Equal(1, hits);
    }
}
