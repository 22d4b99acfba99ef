/*
 * Turns swipes in one player's screen region into punch and dodge events, tagged with the fighter
 * id and sent to a listener. The constructor splits the given bounds into two halves and swaps
 * which half counts as left when isTurned is set. Update reads Input.touches and is meant to be
 * called each frame: a touch that begins in a half records its origin, and a touch ending in the
 * same half produces the direction of its dominant axis. Up swipes fire punches and down swipes
 * fire dodges, each also spawning a short-lived sprite effect through ControllerFxBehaviour.
 */
using UnityEngine;
using System.Linq;

public class FighterController {
    private readonly int m_fighterID;
    private readonly Bounds m_leftControllerBounds;
    private readonly Bounds m_rightControllerBounds;
    private readonly bool m_isTurned;
    private readonly FighterControllerListener m_listener;

    private readonly Sprite m_attackFx;
    private readonly Sprite m_defenseFx;
    private readonly Vector3 m_leftPositionFx;
    private readonly Vector3 m_rightPositionFx;
    private readonly Vector3 m_scaleFx;
    private readonly Quaternion m_rotationFx;

    /// <summary>
    /// An x of NegativeInfinity means no swipe is open; it is reset after each completed swipe, so
    /// an Ended touch without a recorded Began is ignored.
    /// </summary>
    private Vector2 leftTouchOrigin = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
    private Vector2 rightTouchOrigin = new Vector2(float.NegativeInfinity, float.NegativeInfinity);

    public FighterController(Bounds controllerBounds, bool isTurned, FighterControllerListener listener, int fighterID,
            Sprite attackFx, Sprite defenseFx, Vector3 leftPositionFx, Vector3 rightPositionFx, Vector3 scaleFx, Quaternion rotationFx) {
        m_fighterID = fighterID;
        m_listener = listener;
        m_isTurned = isTurned;
        m_attackFx = attackFx;
        m_defenseFx = defenseFx;
        m_leftPositionFx = leftPositionFx;
        m_rightPositionFx = rightPositionFx;
        m_scaleFx = scaleFx;
        m_rotationFx = rotationFx;
        // Each half is half as wide and 100 deep around z 0, so world points from
        // ScreenToWorldPoint still fall inside. For bounds centered at x 0 and 8 wide, the halves
        // center at x 2 and x -2, each 4 wide.
        Vector3 size = new Vector3(controllerBounds.size.x / 2, controllerBounds.size.y, 100);
        Vector3 leftCenter = new Vector3(controllerBounds.center.x + controllerBounds.extents.x / 2, controllerBounds.center.y);
        Vector3 rightCenter = new Vector3(controllerBounds.center.x - controllerBounds.extents.x / 2, controllerBounds.center.y);

        Bounds leftBounds = new Bounds(leftCenter, size);
        Bounds rightBounds = new Bounds(rightCenter, size);
        // For an unturned controller the left half is the one at lower x; a turned controller
        // treats the higher-x half as left.
        m_leftControllerBounds = isTurned ? leftBounds : rightBounds;
        m_rightControllerBounds = isTurned ? rightBounds : leftBounds;
    }

    public void Update() {
        int leftXResult = 0;    //- (LEFT)  , + (RIGHT)
        int leftYResult = 0;    //- (DOWN)  , + (UP)
        int rightXResult = 0;   //- (LEFT)  , + (RIGHT)
        int rightYResult = 0;   //- (DOWN)  , + (UP)

        //Finger movements
        foreach(Touch touch in Input.touches) {
            Vector3 touchPosition = Camera.main.ScreenToWorldPoint(touch.position);
            // A touch is handled by at most one half. A swipe that ends in the other half is not
            // paired with its start, and when several swipes end in one half on the same frame,
            // the last one wins.
            if(m_leftControllerBounds.Contains(touchPosition)) {
                if(touch.phase == TouchPhase.Began) {
                    leftTouchOrigin = touchPosition;
                } else if(touch.phase == TouchPhase.Ended && leftTouchOrigin.x > float.NegativeInfinity) {
                    Vector2 end = touchPosition;
                    float deltaX = end.x - leftTouchOrigin.x;
                    float deltaY = end.y - leftTouchOrigin.y;
                    leftTouchOrigin.x = float.NegativeInfinity;
                    // Ties, including zero-length taps, go to the vertical axis; a tap yields -1
                    // (a dodge) before the turned flip.
                    if(Mathf.Abs(deltaX) > Mathf.Abs(deltaY)) {
                        leftXResult = deltaX > 0 ? 1 : -1;
                    } else {
                        leftYResult = deltaY > 0 ? 1 : -1;
                    }
                }
            } else if(m_rightControllerBounds.Contains(touchPosition)) {
                if(touch.phase == TouchPhase.Began) {
                    rightTouchOrigin = touchPosition;
                } else if(touch.phase == TouchPhase.Ended && rightTouchOrigin.x > float.NegativeInfinity) {
                    Vector2 end = touchPosition;
                    float deltaX = end.x - rightTouchOrigin.x;
                    float deltaY = end.y - rightTouchOrigin.y;
                    rightTouchOrigin.x = float.NegativeInfinity;
                    if(Mathf.Abs(deltaX) > Mathf.Abs(deltaY)) {
                        rightXResult = deltaX > 0 ? 1 : -1;
                    } else {
                        rightYResult = deltaY > 0 ? 1 : -1;
                    }
                }
            }
        }

        // For a turned controller a downward world-space swipe becomes an up result, and so a
        // punch.
        if(m_isTurned) {
            leftXResult *= -1;
            leftYResult *= -1;
            rightXResult *= -1;
            rightYResult *= -1;
        }

        // Only the Y result fires an action; horizontal swipes set X and are then discarded.
        if(leftXResult != 0 || leftYResult != 0) {
            if(leftYResult > 0) {
                m_listener.LeftPunchPressed(m_fighterID);
                AttackFx(true);
            } else if(leftYResult < 0) {
                m_listener.LeftDodgePressed(m_fighterID);
                DefenseFx(true);
            }
        }
        if(rightXResult != 0 || rightYResult != 0) {
            if(rightYResult > 0) {
                m_listener.RightPunchPressed(m_fighterID);
                AttackFx(false);
            } else if(rightYResult < 0) {
                m_listener.RightDodgePressed(m_fighterID);
                DefenseFx(false);
            }
        }
    }

    /// <summary>
    /// Spawns the effect 1 unit lower on z than the configured point; the left effect is mirrored
    /// by negating x scale. ControllerFxBehaviour destroys it about 1.5 s after Init.
    /// </summary>
    private void AttackFx(bool left) {
        GameObject fxSpawn = new GameObject("attackFxSpawn");
        fxSpawn.transform.position = left ? m_leftPositionFx : m_rightPositionFx;
        fxSpawn.transform.position = new Vector3(fxSpawn.transform.position.x, fxSpawn.transform.position.y, fxSpawn.transform.position.z - 1);
        fxSpawn.transform.localScale = left ? new Vector3(m_scaleFx.x*-1, m_scaleFx.y, m_scaleFx.z) : m_scaleFx;
        fxSpawn.transform.rotation = m_rotationFx;
        SpriteRenderer renderer = fxSpawn.AddComponent<SpriteRenderer>();
        renderer.sprite = m_attackFx;
        ControllerFxBehaviour behaviour = fxSpawn.AddComponent<ControllerFxBehaviour>();
        behaviour.Init(renderer);
    }

    /// <summary>
    /// Same spawn rules as AttackFx, using the defense sprite.
    /// </summary>
    private void DefenseFx(bool left) {
        GameObject fxSpawn = new GameObject("defenseFxSpawn");
        fxSpawn.transform.position = left ? m_leftPositionFx : m_rightPositionFx;
        fxSpawn.transform.position = new Vector3(fxSpawn.transform.position.x, fxSpawn.transform.position.y, fxSpawn.transform.position.z - 1);
        fxSpawn.transform.localScale = left ? new Vector3(m_scaleFx.x * -1, m_scaleFx.y, m_scaleFx.z) : m_scaleFx;
        fxSpawn.transform.rotation = m_rotationFx;
        SpriteRenderer renderer = fxSpawn.AddComponent<SpriteRenderer>();
        renderer.sprite = m_defenseFx;
        ControllerFxBehaviour behaviour = fxSpawn.AddComponent<ControllerFxBehaviour>();
        behaviour.Init(renderer);
    }

    /// <summary>
    /// Receives one call per completed vertical swipe, carrying the controller's fighter id.
    /// </summary>
    public interface FighterControllerListener {
        void RightPunchPressed(int fighterID);
        void LeftPunchPressed(int fighterID);
        void RightDodgePressed(int fighterID);
        void LeftDodgePressed(int fighterID);
    }
}
