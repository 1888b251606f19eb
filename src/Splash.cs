/*
 * Plays a pooled particle splash. PlayAt takes an instance, places and scales it, starts the
 * particles and enables the component. Update then calls Kill as soon as Neuron reports that play
 * has stopped.
 */
using UnityEngine;

public sealed class Splash : Recyclable<Splash>
{
	ParticleSystem particles;

	protected override void Awake()
	{
		base.Awake();

		particles = GetComponent<ParticleSystem>();
	}

	protected override void OnEnabled()
	{
		
	}

	protected override void OnDisabled()
	{
		// Turning the component off stops Update until PlayAt enables it again.
		enabled = false;
	}

	protected override int GetCacheCount()
	{
		return 1;
	}

	public static void PlayAt(Vector3 position, float scale)
	{
		// When this flag is set, no instance is taken and nothing plays.
		if (UAPage.noSplash)
			return;

		Splash splash = Get();
		splash.transform.position = position;
		splash.transform.localScale = new Vector3(scale, scale, scale);
		splash.particles.Play();
		splash.enabled = true;
	}

	void Update()
	{
		if (Neuron.IsPlaying()) return;

		Kill();
	}
}
