using System;

namespace PoRoBa
{
    /**
     * This objective will be accomplished when a certain/random amount of turns has passed
     */
    [Serializable()]
    public class TimeObjective
         : Objective
    {


        private int surviveTime;
        private int restTime;


        public TimeObjective(String description, String finishedMessage, Reward reward,
                    int surviveTime, bool sufficient, bool hidden)
        {
            this.description = description;
            this.finishedMessage = finishedMessage;
            this.reward = reward;
            this.surviveTime = surviveTime;
            this.sufficient = sufficient;
            this.hidden = hidden;

            accomplished = false;
        }

        /**
         * tests if some amount of time has passed (measured in turns)
         */
        public override bool testIfFinished(Map map, Charakter[] allChars, byte activeTeam, uint worldTime)
        {
            // restTime counts down the turns left until surviveTime.
            restTime = (int)(surviveTime - worldTime);

            // Returns true only once: on the first call where worldTime has reached surviveTime.
            // Every later call returns false.
            if (!accomplished && worldTime >= surviveTime)
            {
                accomplished = true;
                return true;
            }
            else return false;

        }

        public override void buildUp(Map map)
        {
        }

        public int getRestTime()
        {
            return restTime;
        }

    }
}
