// Stand-in for Soomla.Levelup's Mission and RecordMission: a mission is completed (MissionStorage) once its gate opens.
namespace Soomla.Levelup
{
    public abstract class Mission
    {
        public string ID { get; private set; }
        public string Name { get; private set; }
        public Gate Gate { get; protected set; }

        protected Mission(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public bool IsCompleted() { return MissionStorage.IsCompleted(this); }
    }

    /// <summary>Completed when the associated score's record reaches desiredRecord (through a RecordGate).</summary>
    public class RecordMission : Mission
    {
        public RecordMission(string id, string name, string associatedScoreId, double desiredRecord) : base(id, name)
        {
            Gate = new RecordGate(id + "Gate", associatedScoreId, desiredRecord);
        }
    }
}
