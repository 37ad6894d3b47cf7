/*
 * Checks the ball's launch velocity and its flight under gravity and drag in the match scene
 * against values worked out by hand.
 */
using UnityEngine;
using Xunit;

public class BallTests
{
    static Ball BallInTheMatchScene()
    {
        TestScene.StartMatch("QuickGame", 0);
        Host.Step(Time.fixedDeltaTime);
        Ball ball = GameObject.Find("Ball").GetComponent<Ball>();
        ball.reset(20.0f, 5.0f, 20.0f);
        return ball;
    }

    [Fact]
    public void PassOfPowerOneOverTwentyFiveUnitsLiftsFifteenAndRollsAt31()
    {
        Ball ball = BallInTheMatchScene();
        // v.x must stay 0, so the pass runs along z alone, and the lift and ground speed must be
        // the values the test name states.
        ball.passTo(20.0f, 45.0f, 1.0f, false, false);
        Vector3 v = ball.GetComponent<Rigidbody>().velocity;
        Assert.Equal(15.0f, v.y, 3);
        Assert.Equal(31.25f, new Vector2(v.x, v.z).magnitude, 3);
        Assert.Equal(0.0f, v.x, 3);
    }

    [Fact]
    public void LaunchedBallMovesByItsVelocityAndGravity()
    {
        Ball ball = BallInTheMatchScene();
        Rigidbody rigid = ball.GetComponent<Rigidbody>();
        ball.setAcceleration(0.0f, 10.0f, -10.0f);
        Vector3 start = ball.transform.position;
        float dt = Time.fixedDeltaTime;
        Vector3 v = rigid.velocity;
        Vector3 expected = start;
        for (int i = 0; i < 10; i++)
        {
            Host.Step(dt);
            // Mirrors one physics step: gravity is added, drag scales the velocity by 1 - drag *
            // dt, then the position moves by the new velocity. Two decimals absorb the float error
            // over ten steps.
            v = (v + Physics.gravity * dt) * (1.0f - rigid.drag * dt);
            expected += v * dt;
        }
        Assert.Equal(expected.y, ball.transform.position.y, 2);
        Assert.Equal(expected.z, ball.transform.position.z, 2);
    }
}
