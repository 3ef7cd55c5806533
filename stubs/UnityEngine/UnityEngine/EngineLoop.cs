// Stand-in for the Unity engine: the player loop, run frame by frame by the host program or a test.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static void Frame()
        {
            EngineState.RunStarts();
            int steps = 0;
            while (Time.s_NextFixedTime <= Time.s_Time + Time.Epsilon && steps++ < 10)
            {
                Time.s_FixedTime = Time.s_NextFixedTime;
                Time.s_InFixedUpdate = true;
                try
                {
                    EngineState.RunPhase(EngineState.Phase.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedUpdate = false;
                }
                Rigidbody2D.ApplyMoves();
                Coroutine.ResumeAll(Coroutine.WaitKind.FixedUpdate);
                Time.s_NextFixedTime += Time.fixedDeltaTime;
            }
            // The catch-up is capped at ten fixed steps per frame, and the rest of the backlog is
            // dropped. Unity limits it by Time.maximumDeltaTime instead.
            if (steps >= 10)
            {
                Time.s_NextFixedTime = Time.s_Time + Time.fixedDeltaTime;
            }
            EngineState.RunPhase(EngineState.Phase.Update);
            Coroutine.ResumeAll(Coroutine.WaitKind.NextFrame);
            EngineState.RunInvokes();
            EngineState.RunPhase(EngineState.Phase.LateUpdate);
            Coroutine.ResumeAll(Coroutine.WaitKind.EndOfFrame);
            EngineState.ProcessDestroys();
            SceneManager.ProcessOperations();
            Input.NextFrame();
            Time.Advance();
        }

        public static int Run(int maxFrames)
        {
            int frames = 0;
            while (frames < maxFrames && !Application.s_QuitRequested)
            {
                Frame();
                frames++;
            }
            return frames;
        }

        public static void Reset()
        {
            EngineState.ResetAll();
            Time.ResetClock();
            Application.ResetState();
            SceneManager.ResetState();
            Screen.ResetState();
            QualitySettings.ResetState();
            PlayerPrefs.ResetState();
            Resources.ResetState();
            Input.ResetInputAxes();
        }
    }
}
