/*
 * Keeps a UI arrow on screen that points at a target plane while the target is outside the camera
 * bounds. Each unpaused frame it hides the arrow when the target is visible, and moves it far
 * off-canvas when the target is dead. Otherwise it places the arrow where the line from the player
 * plane to the target leaves the camera rectangle, rotated to face the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyPointer : MonoBehaviour
{
    public Transform target;
    Image m_Image;
    RectTransform m_RectTransform;

    PlaneController m_Target;

    void Awake ()
    {
        m_Image     = GetComponent<Image>();
        m_RectTransform  = GetComponent<RectTransform>();

        // Anchoring both corners at the parent's bottom-left measures anchoredPosition from the
        // same corner as the pixel coordinates WorldToScreenPoint returns.
        m_RectTransform.anchorMin = Vector2.zero;
        m_RectTransform.anchorMax = Vector2.zero;
    }

	void Update()
    {
        if (PauseScreenController.isPaused) { return; }

        if (target != null && GameControllerChooser.instance.gameController.playerPlane != null)
        {
            // The PlaneController is looked up on the first frame that both planes exist and is
            // reused after that.
            if (m_Target == null) { m_Target = target.GetComponent<PlaneController>(); }
            if (m_Target.isDead)
            {
                // A dead target leaves the image enabled but moves it to x = -1000, out of view.
                m_RectTransform.anchoredPosition = new Vector2(-1000f, 0f);
                return;
            }

            Rect bounds = CameraController.instance.GetBounds();
            if (!bounds.Contains(target.transform.position))
            {
                m_Image.enabled = true;

                Vector3 playerPosition = GameControllerChooser.instance.gameController.playerPlane.transform.position;

                Vector3 screenPosition = target.transform.position - playerPosition;
                float d = screenPosition.magnitude;

                float dx = 0f;
                float dy = 0f;

                // dx and dy are the distances along the player-to-target ray at which it meets a
                // vertical and a horizontal camera edge, and the nearer one is where the ray
                // leaves the view. Example: player at (0,0), target at (30,40), d = 50, xMax = 10
                // and yMax = 6 give dx = 10*50/30 ≈ 16.7 and dy = 6*50/40 = 7.5.
                if (screenPosition.x > 0)
                {
                    if (screenPosition.y != 0)
                        dx = (bounds.xMax - playerPosition.x) * d /screenPosition.x;
                    else
                        dx = bounds.xMax - playerPosition.x;
                }
                else if (screenPosition.x < 0)
                {
                    if (screenPosition.y != 0)
                        dx = (bounds.xMin - playerPosition.x) * d / screenPosition.x;
                    else
                        dx = playerPosition.x - bounds.xMin;
                }

                if (screenPosition.y > 0)
                {
                    if (screenPosition.x != 0)
                        dy = (bounds.yMax - playerPosition.y) * d / screenPosition.y;
                    else
                        dy = bounds.yMax - playerPosition.y;
                }
                else if (screenPosition.y < 0)
                {
                    if (screenPosition.x != 0)
                        dy = (bounds.yMin - playerPosition.y) * d / screenPosition.y;
                    else
                        dy = playerPosition.y - bounds.yMin;
                }

                // Stepping both back by one unit keeps the arrow just inside the edge; in the
                // example dy becomes 6.5 and the point is (3.9, 5.2).
                dx--;
                dy--;

                // An axis the ray does not cross keeps 0, drops to -1 and is replaced by 100 here,
                // so it does not win the Mathf.Min below.
                if (dx <= 0) { dx = 100; }
                if (dy <= 0) { dy = 100; }

                Vector2 resultScreenPosition = playerPosition + screenPosition.normalized * Mathf.Min(dx, dy);

                // The world point is converted to pixels and divided by canvasScale so it is
                // expressed in canvas units.
                m_RectTransform.anchoredPosition = CameraController.instance.cam.WorldToScreenPoint(resultScreenPosition) / GameScreenController.instance.canvasScale;

                // Atan2 gives the angle from +x, and subtracting 90 degrees turns the image's up
                // direction toward the target, so a target straight to the right gives -90.
                m_RectTransform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(screenPosition.y, screenPosition.x) * Mathf.Rad2Deg - 90f);
            } else {
                m_Image.enabled = false;
            }
        }
    }
}
