using System;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.Tank;

namespace Tank.Tests
{
    public class TankTests
    {
        // Closed-form area of a circle of radius r filled to h.
        static double Segment(double r, double h)
        {
            return r * r * Math.Acos((r - h) / r) - (r - h) * Math.Sqrt(2 * r * h - h * h);
        }

        // Lying cylinder with flat ends: volume at a level is the circle segment times the length.
        [Fact]
        public void LyingCylinderCurveMatchesCircleSegmentVolumes()
        {
            TankDefinitionLy tank = new TankDefinitionLy();
            tank.InnerDia = 2000;
            tank.CentralHeight = 3000;
            tank.top = new TankEndFlat();
            tank.bottom = new TankEndFlat();
            Assert.True(tank.Calculate());
            Assert.Equal(33, tank.Np);
            Assert.Equal(Math.PI * 1000 * 1000 * 3000, tank.Vol_100, 1e-5 * tank.Vol_100);
            foreach (int i in new[] { 4, 8, 16, 24, 28 })
                Assert.Equal(Segment(1000, tank.Xp[i] * 20) / (Math.PI * 1000 * 1000) * 100, tank.Yp[i], 3);
        }

        // Sphere: V(h) = π h² (3R - h) / 3; a quarter of the height holds 15.625 % of the volume.
        [Fact]
        public void SphereCurveMatchesSphericalCapVolumes()
        {
            TankDefinitionSphere tank = new TankDefinitionSphere();
            tank.InnerDia = 2000;
            Assert.True(tank.Calculate());
            Assert.Equal(4.0 / 3 * Math.PI * 1e9, tank.Vol_100, 1e-6 * tank.Vol_100);
            Assert.Equal(25.0, tank.Xp[8], 9);
            Assert.Equal(15.625, tank.Yp[8], 9);
            Assert.Equal(84.375, tank.Yp[24], 9);
        }

        // Standing cylinder with a conical bottom (tip down) and a hemispherical top.
        [Fact]
        public void StandingCylinderWithConeAndSphereEnds()
        {
            TankDefinitionSt tank = new TankDefinitionSt();
            tank.InnerDia = 2000;
            tank.CentralHeight = 3000;
            tank.bottom = new TankEndCone { Height = 500, EndDia = 0 };
            tank.top = new TankEndSpheric { Height = 1000 };
            Assert.True(tank.Calculate());
            Assert.Equal(4500, tank.HTotal, 9);
            double cone = Math.PI * 1e6 * 500 / 3, cyl = Math.PI * 1e6 * 3000, half = 2.0 / 3 * Math.PI * 1e9;
            Assert.Equal(cone + cyl + half, tank.Vol_100, 1e-5 * tank.Vol_100);
            // Level 562.5 (point 4): the cone and 62.5 of cylinder.
            Assert.Equal((cone + Math.PI * 1e6 * 62.5) / tank.Vol_100 * 100, tank.Yp[4], 3);
            // Level 281.25 (point 2) lies in the cone: π R² h³ / 3 H².
            Assert.Equal(Math.PI * 1e6 * Math.Pow(281.25, 3) / (3 * 500 * 500) / tank.Vol_100 * 100, tank.Yp[2], 3);
        }

        // Klöpper end: crown radius D, knuckle radius 0.1 D, so the dish depth is 0.1938 D.
        [Fact]
        public void KloepperEndsGiveTheTorisphericalDepth()
        {
            TankDefinitionSt tank = new TankDefinitionSt();
            tank.InnerDia = 2000;
            tank.CentralHeight = 1000;
            Assert.True(tank.Calculate());
            double depth = 2000 - Math.Sqrt(1800 * 1800 - 800 * 800);
            Assert.Equal(1000 + 2 * depth, tank.HTotal, 6);
        }

        // Segments: box over a tapering pyramid over a box. The curve runs between the adjustment
        // heights (100 above the floor, 200 below the top) and has a point at each joint.
        [Fact]
        public void SegmentTankVolumesAndJointPoints()
        {
            TankDefinitionSegment tank = new TankDefinitionSegment();
            tank.Items.Add(new TankSegmentBox(300, 1000, 400));
            tank.Items.Add(new TankSegmentPyramid(500, 1000, 400, 400, 400));
            tank.Items.Add(new TankSegmentBox(300, 400, 400));
            tank.AbglHe_0 = 100;
            tank.AbglHe_100 = 200;
            Assert.True(tank.Calculate());
            Assert.Equal(1100, tank.HTotal, 9);
            double bottom = 200 * 400 * 400, pyramid = 500 * (1000 * 400 + 400 * 400) / 2.0, top = 100 * 1000 * 400;
            Assert.Equal(bottom + pyramid + top, tank.Vol_100, 1e-9 * tank.Vol_100);
            int joint = Array.FindIndex(tank.Xp, x => Math.Abs(x - 700.0 / 800 * 100) < 1e-9);
            Assert.True(joint > 0);
            Assert.Equal((bottom + pyramid) / tank.Vol_100 * 100, tank.Yp[joint], 9);
            Assert.Contains(tank.Xp, x => Math.Abs(x - 200.0 / 800 * 100) < 1e-9);
        }

        [Fact]
        public void InvalidGeometryIsRefused()
        {
            TankDefinitionSphere sphere = new TankDefinitionSphere();
            sphere.InnerDia = 1000;
            sphere.AbglHe_0 = 600;
            sphere.AbglHe_100 = 400;
            Assert.False(sphere.Calculate());
            Assert.NotNull(sphere.GetError("AbglHe_0"));

            TankDefinitionSt st = new TankDefinitionSt();
            st.bottom = new TankEndCone { Height = -1, EndDia = 100 };
            Assert.False(st.Calculate());
            Assert.NotNull(st.GetError("Height"));

            TankDefinitionSegment seg = new TankDefinitionSegment();
            seg.Items.Add(new TankSegmentCone());
            Assert.False(seg.Validate());
            Assert.False(seg.Calculate());

            TankDefinitionLy ly = new TankDefinitionLy();
            ly.Angle = 30;
            Assert.False(ly.Validate());
            Assert.NotNull(ly.GetError("Angle"));
        }

        // A tank definition is stored as XML and read back with its end types and sizes.
        [Fact]
        public void TankDefinitionSurvivesXmlRoundTrip()
        {
            TankDefinitionSt tank = new TankDefinitionSt();
            tank.InnerDia = 1500;
            tank.bottom = new TankEndCone { Height = 300, EndDia = 100 };
            tank.top = new TankEndKorbbogen();
            tank.Calculate();
            TankDefinitionSt back = LinCurveDefinition.DeSerialize(tank.Serialize()) as TankDefinitionSt;
            Assert.NotNull(back);
            Assert.IsType<TankEndCone>(back.bottom);
            Assert.IsType<TankEndKorbbogen>(back.top);
            Assert.True(back.Calculate());
            Assert.Equal(tank.Vol_100, back.Vol_100, 1e-9 * tank.Vol_100);
            Assert.Null(LinCurveDefinition.DeSerialize("<LinCurveDefinition"));
        }

        // Setting the unit rescales the lengths; a tank without a unit counts in mm.
        [Fact]
        public void UnitChangeRescalesLengths()
        {
            TankDefinitionLy tank = new TankDefinitionLy();
            tank.InnerDia = 2000;
            tank.Unit = "m";
            Assert.Equal(2.0, tank.InnerDia, 9);
            tank.Unit = "mm";
            Assert.Equal(2000.0, tank.InnerDia, 9);
        }
    }
}
