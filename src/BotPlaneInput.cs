/*
 * Each physics step, while the game is unpaused and the plane is locally owned and alive, steers a
 * bot plane toward the player's plane. It turns the chosen heading into integer input for
 * UpdateLocalPosition, applies it with UpdateTransform, and fires at the target when it is close
 * and ahead, with shots spaced out by lastShotTime.
 */
using UnityEngine;
using Dordevel.Multiplayer;

public class BotPlaneInput : IPlaneInput {

	float lastShotTime = 0f;
    public float difficulty = 0.5f;

    void FixedUpdate()
    {
        if (PauseScreenController.isPaused)
        {
            return;
        }

        if(isMine && !planeController.isDead)
        {
            if(GameControllerChooser.instance.gameController.playerPlane != null)
            {
                Vector3 dir = (GameControllerChooser.instance.gameController.playerPlane.transform.position - transform.position).normalized;

                // Difficulty weighs pursuit against momentum: at 0.5 the current velocity and the
                // target direction count equally, and at 1 the bot heads straight at the player.
                // Random jitter is added before normalizing.
                dir = (m_Velocity * (1f-difficulty) + dir * difficulty + new Vector3(Random.Range(-0.1f, BASE_SPEED), Random.Range(-0.1f, BASE_SPEED), 0f)).normalized;
                // Scaling the unit vector by 10000 keeps its precision once it is floored to the
                // integer input below.
                dir *= 10000f;

                UpdateLocalPosition(Mathf.FloorToInt(dir.x), Mathf.FloorToInt(dir.y), new Vector3(realPosition.x, realPosition.y, 0f), realRotation);
                UpdateTransform();

                if (Time.time > lastShotTime + BASE_SPEED)
                {
                    lastShotTime = Time.time;

                    Vector3 distVec = GameControllerChooser.instance.gameController.playerPlane.transform.position - transform.position;

                    // Fires only within 5 units (squared distance under 25) and less than 30
                    // degrees off the flight direction.
                    if (distVec.sqrMagnitude < 25f && Vector2.Angle(m_Velocity, distVec) < 30f)
                    {

                        if (
                            CanShot(1, false) == 1 ||
                            CanShot(1, true) == 1
                        )
                        {
                            planeController.planeWeapon.ShotSomething(
                                planeController.gunPosition.position,
                                m_Velocity,
                                planeController.teamId,
                                owner
                            );
                        }
                    }
                }
            } else
            {
                // With no player plane, the bot gets zero input at its current position and
                // heading.
                UpdateLocalPosition(0, 0, new Vector3(transform.position.x, transform.position.y, 0f), transform.eulerAngles.z);
            }
                
        }
    }
}
