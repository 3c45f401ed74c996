// Replacement for the UniTask library (the members the game calls); not the game's code.
// Single-threaded: delays, yields and end-of-frame waits continue inside the host's frame loop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming { Initialization, EarlyUpdate, FixedUpdate, PreUpdate, Update, PreLateUpdate, PostLateUpdate }

    /// <summary>The shared state of one task: its outcome and who waits for it.</summary>
    internal sealed class Promise
    {
        List<Action> continuations = new List<Action>();
        public bool IsCompleted { get; private set; }
        public Exception Error { get; private set; }
        public object Result { get; private set; }

        public void Complete(object result, Exception error)
        {
            if (IsCompleted) return;
            IsCompleted = true;
            Result = result;
            Error = error;
            var list = continuations;
            continuations = null;
            foreach (var c in list) c();
        }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted) continuation();
            else continuations.Add(continuation);
        }

        public object GetResult()
        {
            if (Error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(Error).Throw();
            return Result;
        }

        public void LogFault()
        {
            if (Error != null && !(Error is OperationCanceledException)) Host.LogException(Error);
        }
    }

    /// <summary>Waits the frame loop resolves: each is polled once a frame until it answers.</summary>
    internal static class PlayerLoop
    {
        static readonly List<(Promise promise, Func<bool> ready, CancellationToken token, bool endOfFrame)> waits =
            new List<(Promise, Func<bool>, CancellationToken, bool)>();

        internal static UniTask Wait(Func<bool> ready, CancellationToken token, bool endOfFrame = false)
        {
            var p = new Promise();
            if (token.IsCancellationRequested) p.Complete(null, new OperationCanceledException(token));
            else waits.Add((p, ready, token, endOfFrame));
            return new UniTask(p);
        }

        internal static void Tick(bool endOfFrame)
        {
            foreach (var w in waits.ToArray())
            {
                if (w.endOfFrame != endOfFrame) continue;
                if (w.token.IsCancellationRequested) w.promise.Complete(null, new OperationCanceledException(w.token));
                else if (w.ready()) w.promise.Complete(null, null);
                else continue;
                waits.Remove(w);
            }
        }

        internal static void Clear() => waits.Clear();
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly Promise promise;
        internal UniTask(Promise promise) { this.promise = promise; }

        public static UniTask CompletedTask
        {
            get { var p = new Promise(); p.Complete(null, null); return new UniTask(p); }
        }

        public Awaiter GetAwaiter() => new Awaiter(promise ?? CompletedTask.promise);

        public void Forget() => promise?.OnCompleted(promise.LogFault);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            float seconds = (float)delayTimeSpan.TotalSeconds;
            float end = (ignoreTimeScale ? Time.unscaledTime : Time.time) + seconds;
            return PlayerLoop.Wait(() => (ignoreTimeScale ? Time.unscaledTime : Time.time) >= end, cancellationToken);
        }

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken)
        {
            int frame = Time.frameCount;
            return PlayerLoop.Wait(() => Time.frameCount > frame, cancellationToken);
        }

        public static UniTask Yield(CancellationToken cancellationToken) => Yield(PlayerLoopTiming.Update, cancellationToken);

        public static UniTask WaitForEndOfFrame(MonoBehaviour coroutineRunner) => PlayerLoop.Wait(() => true, default, true);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            internal readonly Promise promise;
            internal Awaiter(Promise promise) { this.promise = promise; }
            public bool IsCompleted => promise.IsCompleted;
            public void GetResult() => promise.GetResult();
            public void OnCompleted(Action continuation) => promise.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => promise.OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Promise promise;
        internal UniTask(Promise promise) { this.promise = promise; }

        public Awaiter GetAwaiter() => new Awaiter(promise);
        public void Forget() => promise.OnCompleted(promise.LogFault);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Promise promise;
            internal Awaiter(Promise promise) { this.promise = promise; }
            public bool IsCompleted => promise.IsCompleted;
            public T GetResult() => (T)promise.GetResult();
            public void OnCompleted(Action continuation) => promise.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => promise.OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    /// <summary>Common part of the builders: the promise, and resuming the boxed state machine.</summary>
    public struct BuilderCore
    {
        internal Promise promise;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        // The boxed copy holds the state saved before this await, and resumes from it.
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(((IAsyncStateMachine)stateMachine).MoveNext);
    }

    public struct AsyncUniTaskMethodBuilder
    {
        BuilderCore core;
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { core = { promise = new Promise() } };
        public UniTask Task => new UniTask(core.promise);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => core.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => core.promise.Complete(null, null);
        public void SetException(Exception exception) => core.promise.Complete(null, exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => core.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => core.AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        BuilderCore core;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { core = { promise = new Promise() } };
        public UniTask<T> Task => new UniTask<T>(core.promise);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => core.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult(T result) => core.promise.Complete(result, null);
        public void SetException(Exception exception) => core.promise.Complete(null, exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => core.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => core.AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>A fire-and-forget method: an exception other than cancellation is logged.</summary>
    public struct AsyncUniTaskVoidMethodBuilder
    {
        BuilderCore core;
        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { core = { promise = new Promise() } };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => core.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() { }
        public void SetException(Exception exception)
        {
            if (!(exception is OperationCanceledException)) Host.LogException(exception);
        }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => core.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => core.AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>Awaiting an AsyncOperation continues in the frame loop once it is done.</summary>
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) =>
            PlayerLoop.Wait(() => asyncOperation.isDone, default).GetAwaiter();
    }
}
