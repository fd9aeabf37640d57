/*
 * Holds, for an AI player, serializable positioning, speed, jump and kick settings with inspector
 * defaults, and carries no behavior of its own.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    [Serializable]
    public class AISetup
    {
        public float HorizontalPrecision = .2f;
        public float HorizontalSpeed = 5f;
        public float OffsetFromTheBall = 1f;
        public float IdleDistFromNet = .15f;
        public float AttackDistFromNet = .8f;
        public float MaxJumpAtBallHeight = 1.2f;
        public float MinJumpAtBallHeight = -.5f;
        public float JumpAtBallDistance = 2.2f;
        public float JumpProbability = 0.5f;
        public float KickProbability = 0.14f;
    }
}
