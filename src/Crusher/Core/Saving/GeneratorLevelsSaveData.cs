/*
 * Serializable record of the six generator upgrade levels.
 */
using System;
namespace Crusher.Core.Saving
{
    [Serializable]
    public class GeneratorLevelsSaveData
    {
        public int speed;
        public int count;
        public int gravity;
        public int pressTime;
        public int pressRegen;
        public int pressSpeed;
    }

}
