/*
 * Serializable matchmaking join payload holding a single bool field, r.
 */
using System;

namespace Node
{
    [Serializable]
    public struct JoinMatchmakingRequest
    {
        public bool r;
    }
}
