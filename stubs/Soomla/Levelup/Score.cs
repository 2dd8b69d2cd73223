// Stand-in for Soomla.Levelup.Score: a temporary value during a play, saved as latest score and (when better) record in ScoreStorage.
namespace Soomla.Levelup
{
    public class Score
    {
        private double? _tempScore;

        public string ID { get; private set; }
        public string Name { get; private set; }
        public bool HigherBetter { get; private set; }
        public double StartValue { get; set; }

        public Score(string id, string name, bool higherBetter)
        {
            ID = id;
            Name = name;
            HigherBetter = higherBetter;
        }

        public void SetTempScore(double score) { _tempScore = score; }

        /// <summary>Saves the temporary value when asked (latest, and record if better), then goes back to StartValue.</summary>
        internal void Reset(bool save)
        {
            if (save)
            {
                double value = _tempScore ?? StartValue;
                ScoreStorage.SetLatestScore(this, value);
                if (!ScoreStorage.HasRecord(this) || IsBetter(value, ScoreStorage.GetRecordScore(this)))
                    ScoreStorage.SetRecordScore(this, value);
            }
            _tempScore = null;
        }

        /// <summary>True when a saved record is at least as good as the given one.</summary>
        internal bool HasRecordReached(double record)
        {
            return ScoreStorage.HasRecord(this) && !IsBetter(record, ScoreStorage.GetRecordScore(this));
        }

        private bool IsBetter(double a, double b) { return HigherBetter ? a > b : a < b; }
    }
}
