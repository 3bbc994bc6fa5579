/*
 * Objective met once every character whose OriginalTeam equals the stored team number has HP of
 * zero or less; testIfFinished returns true only on the call that first detects this.
 */
namespace PoRoBa
{
    public class KillTeamObjective : Objective
    {
        private byte team;

        public KillTeamObjective(string description, string finishedMessage, Reward reward,
            byte teamNumber, bool sufficient, bool hidden)
        {
            this.description = description;
            this.finishedMessage = finishedMessage;
            this.reward = reward;
            this.team = teamNumber;
            this.sufficient = sufficient;
            this.hidden = hidden;
            accomplished = false;
        }

        public override bool testIfFinished(Map map, Charakter[] allChars, byte activeTeam,
            uint worldTime)
        {
            if (accomplished)
                return false;

            // An empty array has no survivors, so the objective is met on the first call.
            for (int i=0; i<allChars.Length; i++)
            {
                if (allChars[i].OriginalTeam == team && allChars[i].HP > 0)
                    return false;
            }

            accomplished = true;
            return true;
        }

        public override void buildUp(Map map)
        {
        }

    }
}
