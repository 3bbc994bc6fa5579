/*
 * Collects the statistics of a played map in four-slot arrays, one slot for each index 0 to 3,
 * plus a winner marker and a count of quicksaves left. The constructor allocates every array and
 * gives each slot its own empty objective list, so callers can index any slot and add to its lists
 * without null checks.
 */
using System.Collections;

namespace PoRoBa {
    public class MapReporter {

        /// <summary>
        /// Starts at 99, outside the 0 to 3 slot range, so it reads as no winner until a value is
        /// assigned.
        /// </summary>
        public byte winnerTeam = 99;

        public int[] executedMoves;
        public int[] executedActions;
        public int[] executedAbilities;
        public int[] causedDamage;
        public int[] healedHPs;
        public float[] revealedMap;

        /// <summary>
        /// The time played on this map, in milliseconds.
        /// </summary>
        public int playedTime = 0;

        /// <summary>
        /// The constructor does not set this, so it stays 0 until assigned.
        /// </summary>
        public int quickSafesLeft;
        public ArrayList[] fullFilledObjectives;
        public ArrayList[] failedObjectives;

        public MapReporter() {

            executedMoves = new int[4];
            executedActions = new int[4];
            causedDamage = new int[4];
            healedHPs = new int[4];
            executedAbilities = new int[4];
            revealedMap = new float[4];

            fullFilledObjectives = new ArrayList[4];
            failedObjectives = new ArrayList[4];

            for (int i = 0; i < 4; i++) {
                executedMoves[i] = 0;
                executedActions[i] = 0;
                executedAbilities[i] = 0;
                causedDamage[i] = 0;
                healedHPs[i] = 0;
                revealedMap[i] = 0f;

                fullFilledObjectives[i] = new ArrayList();
                failedObjectives[i] = new ArrayList();

            }
        }

    }//MapReporter

}
