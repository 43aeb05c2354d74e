// Stand-in for UnityEngine.SceneManagement.SceneManager: reloading the one scene the host builds.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// 宿主设置：搭出场景里的物体（player/ 与测试都用它）
        /// </summary>
        public static Action sceneBuilder;

        /// <summary>
        /// 帧末销毁所有根物体，然后调用 sceneBuilder
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            PlayerLoop.LoadSceneAtEndOfFrame();
        }

        public static void LoadScene(string sceneName)
        {
            PlayerLoop.LoadSceneAtEndOfFrame();
        }
    }
}
