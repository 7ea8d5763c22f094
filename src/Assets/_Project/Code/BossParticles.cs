using UnityEngine;

// The particles around the end point's boss: they burst when the boss is punched (EndPoint broadcasts OnPunch)
// and are cleared when the end point is reset.
public class BossParticles : MonoBehaviour {

	private ParticleSystem[] systems;

	void Awake () {
		systems = GetComponentsInChildren<ParticleSystem>(true);
	}

	void OnPunch () {
		for (int i = 0; i < systems.Length; i++) { systems[i].Play(); }
	}

	public void ClearParticles () {
		for (int i = 0; i < systems.Length; i++) {
			systems[i].Stop();
			systems[i].Clear();
		}
	}
}
