/*
 * Defines an enemy respawn request and serialized meteor start and interval timings.
 */
using UnityEngine;
using UniRx;
using System;

class RespawnRequest {
    public float time;
    public Enemy enemy;
}

[Serializable]
public class MeteorTime {

	[Tooltip("ステージ開始からの出現開始秒数")]
	public float startSec;
    [Tooltip("出現間隔秒数")]
    public float intervalSec;
}
