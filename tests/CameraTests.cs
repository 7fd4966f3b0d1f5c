/*
 * Checks Camera's frustum test and its handling of camera types through a bare IMoveableObject.
 * Tracking gives the camera a projection that ends at 200000 and points it at the object before
 * any test runs.
 */
using System;
using System.Reflection;
using Demo;
using Microsoft.DirectX;
using Xunit;

public class CameraTests
{
    class Thing : IMoveableObject
    {
        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }
        public float Radius { get; set; }
    }

    static Camera Tracking(Thing ship)
    {
        Camera camera = new Camera();
        camera.SetProjParameters((float)Math.PI / 3, 4f / 3, 1, 200000);
        camera.Track(ship);
        return camera;
    }

    // Tracking a ship, the frustum holds what lies ahead within the far plane, and not what lies
    // behind the ship, off to the side or beyond the far plane.
    [Fact]
    public void FrustumHoldsOnlyWhatLiesInView()
    {
        Camera camera = Tracking(new Thing { Position = new Vector3(500, 0, 500), Direction = new Vector3(0, 0, -1), Radius = 100 });
        // The ship faces -Z, so an object "ahead" sits at z = 500 - ahead and "side" moves it
        // along X.
        Func<float, float, bool> seen = (side, ahead) =>
            camera.ObjectInFrustum(new Thing { Position = new Vector3(500 + side, 0, 500 - ahead), Radius = 10 });
        Assert.True(seen(0, 1000));
        Assert.True(seen(0, 199000));
        Assert.False(seen(0, -1000));
        // 250000 ahead lies past the 200000 far plane, while 199000 just above stays inside.
        Assert.False(seen(0, 250000));
        Assert.False(seen(5000, 1000));
        Assert.False(seen(-5000, 1000));
    }

    [Fact]
    public void TrackRefusesAnUnknownCameraType()
    {
        Camera camera = new Camera();
        // Value 3 is past the enum's three members, so Track can match none of them.
        typeof(Camera).GetField("localType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(camera, (CameraType)3);
        Assert.Throws<InvalidOperationException>(() => camera.Track(new Thing { Radius = 100 }));
    }
}
