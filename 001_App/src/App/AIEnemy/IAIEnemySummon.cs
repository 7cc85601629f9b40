/*
 * Lets a caller ask an implementer to summon, chosen by wave number.
 */
namespace App.AIEnemy
{
	public interface IAIEnemySummon 
	{
		void RequestSummon(int waveNo);
	}
}
