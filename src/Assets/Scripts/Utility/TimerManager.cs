using UnityEngine;
using System;
using System.Collections.Generic;

// Runs callbacks after a delay in milliseconds of game time (they stop while Time.timeScale is 0), repeatCount
// times in all. The first timer makes the manager's own object, kept across scenes.
public class TimerManager : MonoBehaviour {
	static TimerManager instance;
	List<Timer> timers = new List<Timer>();

	public static Timer CreateTimer(Action callback, float delay, int repeatCount = 1) {
		if (instance == null) {
			GameObject go = new GameObject("TimerManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<TimerManager>();
		}
		Timer timer = new Timer(callback, delay / 1000f, repeatCount);
		instance.timers.Add(timer);
		return timer;
	}

	void Update() {
		// a callback may create or cancel timers: tick a copy
		foreach (Timer timer in timers.ToArray()) {
			timer.Tick();
		}
		timers.RemoveAll(t => !t);
	}
}

// A pending timer; true until it has fired its last time or is cancelled.
public class Timer {
	Action callback;
	float delay;
	float due;
	int remaining;

	internal Timer(Action callback, float delay, int repeatCount) {
		this.callback = callback;
		this.delay = delay;
		due = Time.time + delay;
		remaining = repeatCount;
	}

	public void Cancel() {
		remaining = 0;
	}

	public static implicit operator bool(Timer timer) {
		return (object)timer != null && timer.remaining > 0;
	}

	// fires at most once a frame, when due
	internal void Tick() {
		if (remaining <= 0 || Time.time < due - 0.0001f) {
			return;
		}
		// a callback on a destroyed object is dropped, not run
		if (callback.Target is UnityEngine.Object && !(UnityEngine.Object)callback.Target) {
			remaining = 0;
			return;
		}
		remaining--;
		due += delay;
		callback();
	}
}
