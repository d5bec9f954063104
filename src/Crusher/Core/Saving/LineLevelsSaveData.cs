/*
 * Serializable record of the four production-line upgrade levels.
 */
using System;
namespace Crusher.Core.Saving
{
    [Serializable]
    public class LineLevelsSaveData
    {
        public int speed;
        public int toothCount;
        public int toothSize;
        public int value;
    }
}
