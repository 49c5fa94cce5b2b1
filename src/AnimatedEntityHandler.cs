/*
 * Chooses the sprite a character shows each frame from its texture list, according to whether it
 * is shooting, moving or standing still and which way it faces. GetSprite is meant to run once per
 * render: it counts down shotAnimationCooldown, compares the rendered position with the one saved
 * on the previous call, and starts or stops two coroutines that advance the frame counters.
 * Callers set shotAnimationCooldown, shotThisTick and lastShotAngle when a shot is fired. Facings
 * worked out from angles or movement are remapped by AdjustFacing for the map rotation, and a left
 * facing is drawn by flipping the side sprite.
 */
using System;
using System.Collections;
using UnityEngine;

#pragma warning disable IDE0044
#pragma warning disable IDE0090

internal class AnimatedEntityHandler
{
    /// <summary>
    /// Indices into ObjectDesc.Textures for the detailed layout, which uses indices 0–13. STILL
    /// holds the side, down and up standing frames in that order, and each two-entry table
    /// alternates between its two frames as a step counter advances.
    /// </summary>
    private static readonly int[] STILL = new int[] { 0, 4, 9 };
    private static readonly int[] MOVING_SIDE = new int[] { 0, 1 };
    private static readonly int[] MOVING_DOWN = new int[] { 5, 6 };
    private static readonly int[] MOVING_UP = new int[] { 10, 11 };
    private static readonly int[] SHOOTING_SIDE = new int[] { 2, 3 };
    private static readonly int[] SHOOTING_DOWN = new int[] { 7, 8 };
    private static readonly int[] SHOOTING_UP = new int[] { 12, 13 };
    /// <summary>
    /// The basic layout only uses indices 0–4, which is why the constructor requires at least 5
    /// textures.
    /// </summary>
    private static readonly int[] BASIC_STILL = new int[] { 0 };
    private static readonly int[] BASIC_MOVING = new int[] { 1, 2 };
    private static readonly int[] BASIC_SHOOTING = new int[] { 3, 4 };

    private readonly Character self;
    private readonly AnimationStyle type;

    /// <summary>
    /// Holds the facing from before the rotation adjustment, so a Still frame reuses it and adjusts
    /// it again against the current map rotation.
    /// </summary>
    private Direction lastFace;
    private bool lastFaceOnScreen;
    /// <summary>
    /// Advanced by ShootTimer and MoveTimer and read modulo each table's length, so the counters
    /// only need to change; their exact values do not matter.
    /// </summary>
    private int shootStep;
    private int moveStep;

    /// <summary>
    /// Rendered position from the previous GetSprite call; if it has not changed, the state is
    /// Still.
    /// </summary>
    private Position previousRender;

    /// <summary>
    /// Milliseconds left in the shooting animation. GetSprite subtracts the frame time from it, and
    /// any positive value selects Shooting over moving or standing.
    /// </summary>
    internal float shotAnimationCooldown;
    /// <summary>
    /// When set, the running shoot timer is stopped and restarted, so a new shot begins its cycle
    /// again. GetSprite clears the flag on every call.
    /// </summary>
    internal bool shotThisTick;
    /// <summary>
    /// In radians. The Detailed ranges cover [0, 2π], so a negative angle matches none of them and
    /// leaves the facing Down; in Basic a negative angle gives Right.
    /// </summary>
    internal float lastShotAngle;

    /// <summary>
    /// Handles to coroutines running on CoroutineLoader. Null means the timer is stopped, so each
    /// timer is started at most once at a time.
    /// </summary>
    private Coroutine currentShootTimer;
    private Coroutine currentMoveTimer;

    internal AnimatedEntityHandler(Character self)
    {
        this.self = self;
        // With fewer than 5 textures the style is Invalid, and GetSprite then always returns the
        // first texture.
        if (self.ObjectDesc.Textures.Count < 5) {
            type = AnimationStyle.Invalid;
            Debug.LogWarning(self.Name + " has been loaded as an animation entity, but doesn't contain enough textures");
            return;
        }
        // 14 or more textures use the detailed layout; 5 to 13 use the basic one.
        type = self.ObjectDesc.Textures.Count >= 14 ? AnimationStyle.Detailed : AnimationStyle.Basic;
    }

    /// <summary>
    /// Unity runs a coroutine up to its first yield inside StartCoroutine, so shootStep is already
    /// 1 when GetSprite reads it on the frame the timer starts. WaitForSeconds takes seconds, so
    /// 333 ms becomes 0.333 s.
    /// </summary>
    private IEnumerator ShootTimer(float waitTimeMS)
    {
        while (true) {
            shootStep++;
            yield return new WaitForSeconds(waitTimeMS * 0.001f);
        }
    }
    /// <summary>
    /// Same as ShootTimer but for moveStep; GetSprite always starts it with a fixed 333 ms.
    /// </summary>
    private IEnumerator MoveTimer(float waitTimeMS)
    {
        while (true) {
            moveStep++;
            yield return new WaitForSeconds(waitTimeMS * 0.001f);
        }
    }

    internal Sprite GetSprite()
    {
        if (type == AnimationStyle.Invalid)
            return self.ObjectDesc.Textures[0];
        // Time.deltaTime is in seconds, so it is scaled to match the millisecond cooldown.
        shotAnimationCooldown -= Time.deltaTime * 1000;
        // Shooting takes priority; the position check decides between Still and Moving only after
        // the cooldown has run out.
        State newState =
            shotAnimationCooldown > 0 ? State.Shooting :
            previousRender.Equals(self.RenderedPosition) ? State.Still :
            State.Moving;
        // The shoot timer survives only while the state is Shooting, or no timer is running, and
        // no new shot arrived this tick. Otherwise shootStep resets and the timer stops. For
        // example, switching from Shooting to Moving stops it, and a fresh shot during Shooting
        // lets the switch below restart it from step 0.
        if (!((newState == State.Shooting || currentShootTimer == null)
          && !shotThisTick)) {
            shootStep = 0;
            if (currentShootTimer != null) {
                self.CoroutineLoader.StopCoroutine(currentShootTimer);
                currentShootTimer = null;
            }
        }
        // Whenever the entity is not moving, the move timer stops and resets, so walking always
        // starts again from step 0.
        if (newState != State.Moving && currentMoveTimer != null) {
            moveStep = 0;
            self.CoroutineLoader.StopCoroutine(currentMoveTimer);
            currentMoveTimer = null;
        }

        Direction newFace = Direction.Down;
        switch (newState) {
            case State.Shooting:
                if (currentShootTimer == null) {
                    // 333 ms per frame by default. For a ServerPlayer it is half the shoot
                    // cooldown of the item in inventory slot 0, so one two-frame cycle lasts one
                    // cooldown.
                    float shootTime = 333;
                    if(self is ServerPlayer srv) {
                        shootTime = StatUtils.GetShootCooldown(srv, srv.Inventory[0]) / 2f;
                    }
                    currentShootTimer = self.CoroutineLoader.StartCoroutine(ShootTimer(shootTime));
                }
                if (type == AnimationStyle.Detailed) {
                    // Each quarter is centred on an axis: 0.5π gives Up, π gives Left, 1.5π gives
                    // Down. A boundary angle such as exactly 0.25π takes the first branch that
                    // matches, which here is Right.
                    if(lastShotAngle >= 1.75f * Mathf.PI || (lastShotAngle >= 0 && lastShotAngle <= 0.25f * Mathf.PI))
                        newFace = Direction.Right;
                    else if (lastShotAngle >= 0.25f * Mathf.PI && lastShotAngle <= 0.75f * Mathf.PI)
                        newFace = Direction.Up;
                    else if (lastShotAngle >= 0.75f * Mathf.PI && lastShotAngle <= 1.25f * Mathf.PI)
                        newFace = Direction.Left;
                    else if (lastShotAngle >= 1.25f * Mathf.PI && lastShotAngle <= 1.75f * Mathf.PI)
                        newFace = Direction.Down;
                }
                else {
                    // Basic textures only have side frames, so the left half, [0.5π, 1.5π], gives
                    // Left and every other angle gives Right.
                    if (lastShotAngle >= 0.5f * Mathf.PI && lastShotAngle <= 1.5f * Mathf.PI)
                        newFace = Direction.Left;
                    else
                        newFace = Direction.Right;
                }
                break;
            case State.Moving:
                if (currentMoveTimer == null) {
                    currentMoveTimer = self.CoroutineLoader.StartCoroutine(MoveTimer(333));
                }
                if (type == AnimationStyle.Detailed) {
                    // The local player's facing comes from the raw input axes. Vertical input wins
                    // over horizontal, and no input keeps lastFace. Other characters face the way
                    // their rendered position moved.
                    if(self is Player) {
                        newFace = 
                            Input.GetAxisRaw("Vertical") == 0 ?
                            Input.GetAxisRaw("Horizontal") == 0 ?
                            lastFace :
                            Input.GetAxisRaw("Horizontal") < 0 ?
                            Direction.Left : Direction.Right :
                            Input.GetAxisRaw("Vertical") > 0 ?
                            Direction.Up : Direction.Down;
                    } else {
                        // Compares which axis changed more; a tie counts as vertical.
                        if (Math.Abs(previousRender.X - self.RenderedPosition.X) > Math.Abs(previousRender.Y - self.RenderedPosition.Y))
                            newFace = self.RenderedPosition.X < previousRender.X ? Direction.Left : Direction.Right;
                        else
                            newFace = self.RenderedPosition.Y > previousRender.Y ? Direction.Up : Direction.Down;
                    }
                } else {
                    // Basic style only has side frames: a move to the left gives Left, and
                    // anything else, including a purely vertical move, gives Right.
                    newFace = self.RenderedPosition.X < previousRender.X ? Direction.Left : Direction.Right;
                }
                break;
            case State.Still:
                newFace = lastFace;
                break;
        }

        // Player input is already in screen space, so only derived facings are corrected for the
        // map rotation; standing still keeps the space of the last facing.
        if (newState != State.Still)
            lastFaceOnScreen = newState == State.Moving && type == AnimationStyle.Detailed && self is Player;
        // Saved before AdjustFacing so that the next Still frame starts from the unrotated facing.
        lastFace = newFace;
        if (!lastFaceOnScreen)
            newFace = AdjustFacing(newFace);
        // Side textures face right, so Left is drawn by mirroring. This uses the facing after the
        // rotation adjustment.
        self.SpriteChild.flipX = newFace == Direction.Left;

        // Must be updated after the state and facing checks above, because both compare against
        // the old value.
        previousRender = self.RenderedPosition;
        shotThisTick = false;

        // Basic ignores facing apart from the flip; Detailed chooses a table by facing and then by
        // state.
        switch(type) {
            case AnimationStyle.Basic:
                switch(newState) {
                    case State.Shooting:
                        return self.ObjectDesc.Textures[BASIC_SHOOTING[shootStep % BASIC_SHOOTING.Length]];
                    case State.Moving:
                        return self.ObjectDesc.Textures[BASIC_MOVING[moveStep % BASIC_MOVING.Length]];
                    case State.Still:
                        return self.ObjectDesc.Textures[BASIC_STILL[0]];
                }
                break;
            case AnimationStyle.Detailed:
                switch(newFace) {
                    case Direction.Left:
                    case Direction.Right:
                        switch (newState) {
                            case State.Shooting:
                                return self.ObjectDesc.Textures[SHOOTING_SIDE[shootStep % SHOOTING_SIDE.Length]];
                            case State.Moving:
                                return self.ObjectDesc.Textures[MOVING_SIDE[moveStep % MOVING_SIDE.Length]];
                            case State.Still:
                                return self.ObjectDesc.Textures[STILL[0]];
                        } break;
                    case Direction.Down:
                        switch (newState) {
                            case State.Shooting:
                                return self.ObjectDesc.Textures[SHOOTING_DOWN[shootStep % SHOOTING_DOWN.Length]];
                            case State.Moving:
                                return self.ObjectDesc.Textures[MOVING_DOWN[moveStep % MOVING_DOWN.Length]];
                            case State.Still:
                                return self.ObjectDesc.Textures[STILL[1]];
                        } break;
                    case Direction.Up:
                        switch (newState) {
                            case State.Shooting:
                                return self.ObjectDesc.Textures[SHOOTING_UP[shootStep % SHOOTING_UP.Length]];
                            case State.Moving:
                                return self.ObjectDesc.Textures[MOVING_UP[moveStep % MOVING_UP.Length]];
                            case State.Still:
                                return self.ObjectDesc.Textures[STILL[2]];
                        }
                        break;
                    }
            break;
        }
        // Fallback for the case where none of the switches above returns a texture.
        return self.ObjectDesc.Textures[STILL[0]];
    }

    /// <summary>
    /// Remaps a facing for Map.Rotation in degrees: 135–225 reverses it, 45–135 turns it one way,
    /// 225–315 turns it the other way, and any other value leaves it as it is. The boundaries 135
    /// and 225 take the first range they match. For example, at rotation 90, Down becomes Left.
    /// </summary>
    private Direction AdjustFacing(Direction facingBeforeZ)
    {
        if(Map.Rotation >= 135 && Map.Rotation <= 225) {
            switch (facingBeforeZ) {
                    case Direction.Down: return Direction.Up;
                    case Direction.Up: return Direction.Down;
                    case Direction.Left: return Direction.Right;
                    case Direction.Right: return Direction.Left;
            }
        }
        else if(Map.Rotation >= 45 && Map.Rotation <= 135) {
            switch (facingBeforeZ) {
                    case Direction.Down: return Direction.Left;
                    case Direction.Up: return Direction.Right;
                    case Direction.Left: return Direction.Up;
                    case Direction.Right: return Direction.Down;
            }
        }
        else if(Map.Rotation >= 225 && Map.Rotation <= 315) {
            switch (facingBeforeZ) {
                    case Direction.Down: return Direction.Right;
                    case Direction.Up: return Direction.Left;
                    case Direction.Left: return Direction.Down;
                    case Direction.Right: return Direction.Up;
            }
        }
        return facingBeforeZ;
    }

    private enum AnimationStyle
    {
        /// <summary>
        /// Chosen when the object has 14 or more textures.
        /// </summary>
        Detailed,
        /// <summary>
        /// Chosen when the object has 5 to 13 textures.
        /// </summary>
        Basic,
        /// <summary>
        /// Chosen when the object has fewer than 5 textures; only the first texture is used.
        /// </summary>
        Invalid
    }
    private enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }
    private enum State
    {
        Moving,
        Shooting,
        Still
    }
}
