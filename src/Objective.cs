/*
 * Abstract base for mission objectives: it stores the description, finished message, reward and
 * the hidden, sufficient and accomplished flags for subclasses to set, exposes them through
 * getters, and leaves the finish test and map setup to each subclass.
 */
namespace PoRoBa
{
    public abstract class Objective
    {
        protected string description;
        protected string finishedMessage;
        protected Reward reward;
        protected bool hidden;
        protected bool sufficient;
        /// <summary>
        /// Subclasses set this true when testIfFinished first succeeds; the public setter also lets
        /// outside code clear or set it.
        /// </summary>
        protected bool accomplished = false;

        public bool Accomplished
        {
            get
            {
                return accomplished;
            }
            set
            {
                accomplished = value;
            }
        }

        /// <summary>
        /// tests if the objective is finished, got to be called after each charackters turn.
        /// </summary>
        /// <param name="allChars"></param>
        /// <returns>true if the objective is accomplished</returns>
        public abstract bool testIfFinished(Map map, Charakter[] allChars, byte activeTeam,
                                                            uint worldTime);

        public abstract void buildUp(Map map);

        public string getDescription()
        {
            return description;
        }

        public string getFinishedMassage()
        {
            return finishedMessage;
        }

        public bool isSufficient()
        {
            return sufficient;
        }
        public bool isHidden()
        {
            return hidden;
        }

        public Reward getReward()
        {
            return reward;
        }
    }
}
