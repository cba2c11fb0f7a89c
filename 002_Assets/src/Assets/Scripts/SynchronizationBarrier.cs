using System.Collections;
using UnityEngine;

/// <summary>
/// A rendezvous of a fixed number of coroutines, reusable round after round.
/// "yield return barrier" waits until every participant has reached the barrier in this round.
/// "yield return barrier.WaitForAllToLeaveAndReset()" waits until every participant has passed it, then opens the
/// next round. A participant that comes back before the reset is counted in the next round.
/// </summary>
public class SynchronizationBarrier : IEnumerator
{
    private readonly int _participantCount;

    private int _round;
    private int _arrived;       // arrivals of the current round
    private int _early;         // arrivals of the next round, before the reset
    private int _left;          // participants that passed the current round
    private bool _isLeaving;    // the next MoveNext is a participant passing the barrier

    public SynchronizationBarrier(int participantCount)
    {
        _participantCount = participantCount;
    }

    public object Current { get; private set; }

    // Called when a coroutine yields the barrier (an arrival), and when its wait is over (it leaves).
    public bool MoveNext()
    {
        if (_isLeaving)
        {
            _isLeaving = false;
            return false;
        }

        int round = _round;
        if (_arrived < _participantCount)
        {
            _arrived++;
        }
        else
        {
            _early++;
            round++;
        }
        Current = new Waiter(this, round);
        return true;
    }

    public void Reset()
    {
    }

    public IEnumerator WaitForAllToLeaveAndReset()
    {
        int round = _round;
        while (_round == round && _left < _participantCount)
        {
            yield return null;
        }

        if (_round == round)
        {
            _round++;
            _arrived = _early;
            _early = 0;
            _left = 0;
        }
    }

    private bool IsReleased(int round)
    {
        return _round > round || (_round == round && _arrived == _participantCount);
    }

    private class Waiter : CustomYieldInstruction
    {
        private readonly SynchronizationBarrier _barrier;
        private readonly int _round;

        public Waiter(SynchronizationBarrier barrier, int round)
        {
            _barrier = barrier;
            _round = round;
        }

        public override bool keepWaiting
        {
            get
            {
                if (!_barrier.IsReleased(_round))
                {
                    return true;
                }

                _barrier._left++;
                _barrier._isLeaving = true;
                return false;
            }
        }
    }
}
