/*
 * At end of turn, moves cards from the front of the stack until four are active or the stack
 * empties, then marks the team ready.
 */
using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.AI
{
	public class BaseCardsAI
	{
		public LevelTeamController Team;

		public BaseCardsAI()
		{ }

		public void EndTurn()
		{
			// The loop is capped at 100 iterations.
			var safeCounter = 0;
			while (Team.NumActiveCards() < 4 && Team.NumStackCards() > 0 && safeCounter < 100)
			{
				safeCounter++;
				Team.MoveFromStackToActive(0);
			}

			Team.ReadyForNextTurn = true;
		}
	}
}
