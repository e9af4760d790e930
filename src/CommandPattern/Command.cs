/*
 * Base for commands that act on a target GameObject through Execute.
 */
using UnityEngine;

namespace CommandPattern
{
    public abstract class Command
    {
        public float time = 0;
        protected GameObject target;

        public abstract void Execute();

    }
}
