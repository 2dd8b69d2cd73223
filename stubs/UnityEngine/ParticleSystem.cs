// Stand-in for UnityEngine.ParticleSystem: it holds its settings; no particle is simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float startSpeed { get; set; } = 5f;

        public void Play() { }
        public void Stop() { }
        public void Clear() { }
        public void Emit(int count) { }
    }
}
