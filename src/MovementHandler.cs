/*
 * Predicts the local player's movement each frame on the client. Tick rotates the view from input,
 * turns movement input into a world step scaled by speed and frame time, runs it through collision
 * against tiles, static entities and walls, and sends throttled Move messages. Collision works on
 * a half-tile grid: ResolveNewLocation splits long steps, CalcNewLocation clamps at half-tile
 * boundaries when blocked, and RegionUnblocked and TileOccupied test the tiles a point touches.
 */
using System;
using UnityEngine;

internal class MovementHandler {
    #region "Motionprediction variables"

    private const float MOVE_THRESHOLD = 0.4f;
    private const int ROTATE_SPEED = 150;

    private readonly Player self;

    private DateTime lastMovementPacket;

    #endregion "Motionprediction variables"

    internal MovementHandler(Player self) {
        // Rotating by zero and notifying the map with 0 starts the map view at rotation 0.
        this.self = self;
        self.Child.transform.Rotate(self.Child.transform.forward, 0);
        self.Manager.Map.OnCameraRotate(0);
    }

    #region "MovePrediction implementation"

    /// <summary>
    /// Executes a frame of motion prediction.
    /// </summary>
    internal Transform Tick() {
        if (self == null) // noise condition
            return null;

        // Degrees this frame: 150 per second times the input direction.
        var rotate = UpdateRotation();
        if (rotate != 0) {
            self.Child.transform.Rotate(self.Child.transform.forward, rotate);
            self.Manager.Map.OnCameraRotate(self.Child.transform.eulerAngles.z);
        }

        var move = new Vector2(InputHandler.GetHorizontalMovement(), InputHandler.GetVerticalMovement());
        if (move.x != 0 || move.y != 0) {
            // Ground speed multiplies stat speed unless IgnoreGroundSpeed is set.
            var speed = StatUtils.GetSpeed(self) * (self.IgnoreGroundSpeed ? 1f : self.Manager.Map.GetTile(self.RenderedPosition).Speed);

            var inputAngle = Mathf.Atan2(move.y, move.x);
            // The input angle is offset by the map rotation so that movement keys stay relative to
            // the rotated view.
            move.x = speed * Mathf.Cos(Map.Rotation * Mathf.Deg2Rad + inputAngle);
            move.y = speed * Mathf.Sin(Map.Rotation * Mathf.Deg2Rad + inputAngle);

            self.Child.transform.position = (self.RenderedPosition = ResolveNewLocation(self.RenderedPosition.X + Time.deltaTime * move.x, self.RenderedPosition.Y + Time.deltaTime * move.y));
            self.CalculateSortingOrder();
        }

        if (!self.LastPacket.Equals(self.RenderedPosition)) {
            var now = DateTime.Now;
            // Moves are sent at most once per 40 ms and only when the position differs from the
            // last one sent; lastMovementPacket starts at DateTime's default, so the first move is
            // sent at once.
            if (lastMovementPacket.AddMilliseconds(40) < now) {
                self.LastPacket = self.RenderedPosition;
                lastMovementPacket = now;
                CameraScript.CurrentNetwork.SendMessage(new Networking.Move { Position = self.RenderedPosition });
            }
        }

        return self.Child.transform;
    }

    /// <summary>
    /// Determines what a new location should become based on the current location.
    /// </summary>
    private Position ResolveNewLocation(float x, float y) {
        // Paralyzed or petrified players stay put.
        if (self.ConditionEffects.HasConditionEffect(ConditionEffectIndex.Paralyzed) || self.ConditionEffects.HasConditionEffect(ConditionEffectIndex.Petrify))
            return self.RenderedPosition;

        var xDifference = x - self.RenderedPosition.X;
        var yDifference = y - self.RenderedPosition.Y;
        if (xDifference < MOVE_THRESHOLD && xDifference > -MOVE_THRESHOLD && yDifference < MOVE_THRESHOLD && yDifference > -MOVE_THRESHOLD)
            return CalcNewLocation(x, y);

        // Longer moves go in sub-steps of at most 0.4 units on the larger axis, each checked for
        // collision; e.g. dx = 1.0 gives fractions 0.4, 0.4, then 0.2, cut so the fractions sum to
        // 1.
        var stepSize = MOVE_THRESHOLD / Math.Max(Math.Abs(xDifference), Math.Abs(yDifference));
        float travelDistance = 0;
        var newLocation = self.RenderedPosition;

        var lastStep = false;
        while (!lastStep) {
            if ((travelDistance + stepSize) >= 1) {
                stepSize = 1 - travelDistance;
                lastStep = true;
            }

            newLocation = CalcNewLocation(newLocation.X + xDifference * stepSize, newLocation.Y + yDifference * stepSize);
            travelDistance += stepSize;
        }

        return newLocation;
    }

    private Position CalcNewLocation(float x, float y) {
        float newX = 0, newY = 0;

        // An axis crosses when the target lies in another half-tile cell, or when the current
        // position sits on a half-tile boundary and moves along that axis.
        var xCrossover = ((self.RenderedPosition.X % 0.5f) == 0 && x != self.RenderedPosition.X) || (int)(self.RenderedPosition.X / 0.5f) != (int)(x / 0.5f);
        var yCrossover = ((self.RenderedPosition.Y % 0.5f) == 0 && y != self.RenderedPosition.Y) || (int)(self.RenderedPosition.Y / 0.5f) != (int)(y / 0.5f);
        if ((!xCrossover && !yCrossover) || RegionUnblocked(x, y))
            return new Position(x, y);

        if (xCrossover) {
            // Blocked crossings clamp to the boundary: e.g. moving x from 2.9 to 3.1 gives newX =
            // 3.0, then 2.99, since its integer part exceeds the current tile's.
            newX = x > self.RenderedPosition.X ? (int)(x * 2) / 2f : (int)(self.RenderedPosition.X * 2) / 2f;
            if ((int)newX > (int)(self.RenderedPosition.X))
                newX -= 0.01f;
        }
        if (yCrossover) {
            newY = y > self.RenderedPosition.Y ? (int)(y * 2) / 2f : (int)(self.RenderedPosition.Y * 2) / 2f;
            if ((int)newY > (int)(self.RenderedPosition.Y))
                newY -= 0.01f;
        }

        // With only one axis crossing, the other axis keeps its target value.
        if (!xCrossover)
            return new Position(x, newY);
        else if (!yCrossover)
            return new Position(newX, y);

        //big boy if
        var xResidual = x > self.RenderedPosition.X ? x - newX : newX - x;
        var yResidual = y > self.RenderedPosition.Y ? y - newY : newY - y;
        // When both axes cross, the axis that overshoots its boundary more is tried in full first,
        // so the player slides along the wall; if neither slide is free, both axes are clamped.
        if (xResidual > yResidual) {
            if (RegionUnblocked(x, newY))
                return new Position(x, newY);
            else if (RegionUnblocked(newX, y))
                return new Position(newX, y);
        } else {
            if (RegionUnblocked(newX, y))
                return new Position(newX, y);
            else if (RegionUnblocked(x, newY))
                return new Position(x, newY);
        }

        return new Position(newX, newY);
    }

    private bool RegionUnblocked(float x, float y) {
        if (TileOccupied(x, y))
            return false;

        // Besides the tile under the point, this checks the neighbouring tile on the nearer side
        // of each axis, plus the diagonal when both sides apply; a fraction of exactly 0.5 adds no
        // neighbour on that axis.
        var xFrac = x - (int)x;
        var yFrac = y - (int)y;

        if (xFrac < 0.5) {
            if (TileOccupied(x - 1, y))
                return false;
            if (yFrac < 0.5) {
                if (TileOccupied(x, y - 1) || TileOccupied(x - 1, y - 1))
                    return false;
            } else if (yFrac > 0.5) {
                if (TileOccupied(x, y + 1) || TileOccupied(x - 1, y + 1))
                    return false;
            }
        } else if (xFrac > 0.5) {
            if (TileOccupied(x + 1, y))
                return false;
            if (yFrac < 0.5) {
                if (TileOccupied(x, y - 1) || TileOccupied(x + 1, y - 1))
                    return false;
            } else if (yFrac > 0.5) {
                if (TileOccupied(x, y + 1) || TileOccupied(x + 1, y + 1))
                    return false;
            }
        } else {
            if (yFrac < 0.5) {
                if (TileOccupied(x, y - 1))
                    return false;
            } else if (yFrac > 0.5) {
                if (TileOccupied(x, y + 1))
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Coordinates are truncated to a tile; a missing, null or NoWalk tile, or a static entity or
    /// wall with OccupySquare, counts as occupied.
    /// </summary>
    private bool TileOccupied(float x, float y) {
        var xInt = (int)x;
        var yInt = (int)y;
        var pos = new IntPosition(xInt, yInt);
        if (!self.Manager.Map.Tiles.TryGetValue(pos, out var tile) || tile == null || tile.NoWalk)
            return true;

        if (self.Manager.Map.StaticEntities.TryGetValue(pos, out var staticEntity) && staticEntity.ObjectDesc.OccupySquare)
            return true;

        if (self.Manager.Map.Walls.TryGetValue(pos, out var wall) && wall.ObjectDesc.OccupySquare)
            return true;

        return false;
    }

    /// <summary>
    /// Executes a rotation-reset.
    /// </summary>
    internal void ResetRotation() {
        // Resets the player's rotation and the map view to 0 together.
        self.Child.SetRotation(0);
        self.Manager.Map.OnCameraRotate(0);
    }

    /// <summary>
    /// Updates the rotation of the map.
    /// </summary>
    private float UpdateRotation() => ROTATE_SPEED * Time.deltaTime * InputHandler.GetRotationDirection();

    #endregion "MovePrediction implementation"
}
