// Stand-in for Soomla.Levelup's Gate, RecordGate and WorldCompletionGate: open/closed kept in GateStorage; a gate opens once its condition holds.
namespace Soomla.Levelup
{
    public abstract class Gate
    {
        public string ID { get; private set; }

        protected Gate(string id) { ID = id; }

        public bool IsOpen() { return GateStorage.IsOpen(this); }

        /// <summary>Opens the gate if its condition holds; true when it opened.</summary>
        internal bool Open()
        {
            if (!CanOpen())
                return false;
            GateStorage.SetOpen(this, true, true);
            return true;
        }

        internal abstract bool CanOpen();
    }

    /// <summary>Opens when the associated score's record reaches DesiredRecord.</summary>
    public class RecordGate : Gate
    {
        public string AssociatedScoreId;
        public double DesiredRecord;

        public RecordGate(string id, string associatedScoreId, double desiredRecord) : base(id)
        {
            AssociatedScoreId = associatedScoreId;
            DesiredRecord = desiredRecord;
        }

        internal override bool CanOpen()
        {
            var score = SoomlaLevelUp.GetScore(AssociatedScoreId);
            return score != null && score.HasRecordReached(DesiredRecord);
        }
    }

    /// <summary>Opens when the associated world (or level) is completed.</summary>
    public class WorldCompletionGate : Gate
    {
        private readonly string _associatedWorldId;

        public WorldCompletionGate(string id, string associatedWorldId) : base(id) { _associatedWorldId = associatedWorldId; }

        internal override bool CanOpen()
        {
            var world = SoomlaLevelUp.GetWorld(_associatedWorldId);
            return world != null && world.IsCompleted();
        }
    }
}
