/*
 * Counts a score down by one every ScoreDeclineRate seconds until it reaches 0, showing it in a
 * label; ResetBoard restarts the count from Score. For example, Score 100 with a rate of 2 shows
 * 95 after about 10 seconds.
 */
namespace com.seldelix.games.shared.puzzle
{
    using UnityEngine;

    public class ScoreBoard : MonoBehaviour
    {
        public float ScoreDeclineRate;
        public UILabel Score_Label;
        public int Score;
        public int CurrentScore { get; set; }
        private float timeLeft;

        void Update()
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0f)
            {
                if (CurrentScore > 0)
                {
                    CurrentScore--;
                    timeLeft = ScoreDeclineRate;
                    Score_Label.text = CurrentScore.ToString();
                }
            }
        }

        public void ResetBoard()
        {
            timeLeft = ScoreDeclineRate;
            CurrentScore = Score;
            Score_Label.text = CurrentScore.ToString();
        }
    }
}
