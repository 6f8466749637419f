/*
 * Reads the local player's joystick, keyboard and screen buttons each physics step and packs them
 * into an input event for the base input class. Events coming back move the plane and fire the
 * machine gun and the extra weapon. Input is read only when the game is unpaused, the network
 * layer is ready and the plane is alive. A network match must also be in its playing state;
 * offline play skips that check.
 */
using UnityEngine;
using Dordevel.Multiplayer;

public class PlayerPlaneInput : IPlaneInput
{
    private Vector2Long vv = Vector2Long.zero;
    private Vector2Long oldVector = Vector2Long.zero;

    public override void Reset()
    {
        base.Reset();
    }

    private float lastUpdate;
    private void FixedUpdate()
    {
        bool hasToBeMoved = true;
        if (PauseScreenController.isPaused)
            hasToBeMoved = false;

        if (!WANetworkManager.instance.isReadyToPlay)
            hasToBeMoved = false;

        if (!GameControllerChooser.instance.isOfflineMode && NetworkGameController.instance.state != NetworkGameController.GameStates.playing)
            hasToBeMoved = false;

        if (planeController.isDead)
            hasToBeMoved = false;

        if (!hasToBeMoved)
            return;

        // Axes are clamped to -1..1 and scaled to whole numbers from -10000 to 10000 so they fit
        // the event's long parameters; 0.25 becomes 2500.
        int x = Mathf.FloorToInt(Mathf.Clamp(Joystick.GetAxis(0), -1f, 1f) * 10000);
        int y = Mathf.FloorToInt(Mathf.Clamp(Joystick.GetAxis(1), -1f, 1f) * 10000);
        int mg;
        if (Input.GetKey(KeyCode.Space) || ScreenButton.IsPressed(0) || LockFire.isLocked)
            mg = 1;
        else
            mg = 0;
        // CanShot decides what the held button sends this step; true is passed for the
        // extra-weapon button.
        int shot = CanShot(mg, false);
        int nitro;
        if (Input.GetKey(KeyCode.LeftShift) || ScreenButton.IsPressed(1))
            nitro = 1;
        else
            nitro = 0;
        int nitroShot = CanShot(nitro, true);
        // Event type 0 carries x, y, machine-gun shot and extra shot in that order, and
        // OnInputEvent reads them at the same indices.
        SendInputEvent(InputEvent.Create(0, new long[] { x, y, shot, nitroShot }));
        UpdateTransform();
    }

    protected override void OnInputEvent(InputEvent inputEvent)
    {
        if (inputEvent.eventType == 0)
        {
            // Movement is applied from the event's axes, starting at realPosition and
            // realRotation.
            UpdateLocalPosition(inputEvent.parameters[0], inputEvent.parameters[1], new Vector3(realPosition.x, realPosition.y, 0f), realRotation);
            if (inputEvent.parameters[2] > 0L)
            {
                MessageBus.Send(MessageBus.Params.mgShot, null);
                // Bullets leave the gun position along the plane's current velocity.
                planeController.planeWeapon.Shot(Constants.WeaponType.MachineGun, planeController.gunPosition.position, m_Velocity, planeController.teamId, owner);
            }
            if (inputEvent.parameters[3] > 0L)
            {
                // extraShot is sent whenever a weapon is set, even if ShotExtra then fires nothing
                // because the weapon is the machine gun or the ammo is empty.
                if(planeController.planeWeapon.currentWeapon != null)
                    MessageBus.Send(MessageBus.Params.extraShot, planeController.planeWeapon.currentWeapon.type);
                planeController.planeWeapon.ShotExtra(planeController.gunPosition.position, m_Velocity, planeController.teamId, owner);
            }
        }
    }
}
