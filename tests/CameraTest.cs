/*
 * Walks the player in stage 1 and checks that the camera follows it, staying half a view width
 * inside each edge marker and at height 0.
 */
using UnityEngine;
using Xunit;

public class CameraTest : StageTest
{
    [Fact]
    public void TheCameraFollowsThePlayerInsideTheStageEdges()
    {
        Play(1);
        var half = Camera.main.orthographicSize * Camera.main.aspect;
        Run("key LeftArrow 2");
        Assert.Equal(X("CameraEdge/Left") + half, X("Main Camera"), 3);
        Run("key RightArrow 4");
        Assert.InRange(X("Main Camera") - X(P), -0.1, 0);
        Run("key RightArrow 6");
        Assert.Equal(X("CameraEdge/Right") - half, X("Main Camera"), 3);
        Assert.Equal(0, Camera.main.transform.position.y);
    }
}
