using UnityEngine;

namespace CommandPattern
{
    /// <summary>
    /// Turns the target about its Y axis by speed degrees per second, left counter-clockwise seen
    /// from above.
    /// </summary>
    public class SimpleRotate : Command
    {
        public enum Direction { left, right }

        public Direction direction;
        public float speed;

        public SimpleRotate(GameObject target, Direction direction, float speed)
        {
            this.target = target;
            this.direction = direction;
            this.speed = speed;
        }

        public override void Execute()
        {
            target.transform.Rotate(0f, (direction == Direction.left ? -speed : speed) * Time.deltaTime, 0f);
        }
    }
}
