/*
 * Loads scenes by build index either directly or through a preloader scene. With the preloader,
 * the static LoadScene records the target in the shared Storage object and opens PRELOADER. There,
 * a SceneLoader component's Start finds the pending request and loads the target asynchronously.
 * Storage carries the request across the scene change because it lives in a static field rather
 * than on a scene object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace OG
{
    public class SceneLoader : MonoBehaviour
    {                
        public static void LoadScene( OGScene scene, bool usePreloader = true, bool async = true )
        {
            // The OGScene value is cast to its int, which serves as the build index.
            LoadScene((int)scene, usePreloader, async);
        }

        public static void LoadScene(int buildSceneIndex, bool usePreloader = true, bool async = true)
        {     
            if (!usePreloader)
            {
                if (async)
                {
                    SceneManager.LoadSceneAsync(buildSceneIndex);
                }
                else
                {
                    SceneManager.LoadScene(buildSceneIndex);
                }
            }
            else
            {
                Storage storage = Storage.Instance;
                storage.sceneIndex = buildSceneIndex;
                storage.loadScene = true;

                SceneManager.LoadSceneAsync((int)OGScene.PRELOADER);
            }
        }

        /// <summary>
        /// Lazily created singleton. clear replaces the static instance with a new one whose
        /// loadScene is false and sceneIndex is 0.
        /// </summary>
        protected class Storage
        {
            private Storage()
            {
                loadScene = false;
                sceneIndex = 0;
            }

            public static Storage Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new Storage();
                    }

                    return instance;
                }
            }

            private static Storage instance;

            public int sceneIndex;
            public bool loadScene;

            public void clear()
            {
                instance = new Storage();
            }
        }

        private Storage storage;        

        void Start()
        {
            storage = Storage.Instance;
            if (storage.loadScene)
            {
                StartCoroutine(LoadScene());
            }
        }
        
        void Update()
        {            
        }

        private IEnumerator LoadScene()
        {
            // clear swaps the static instance, but the storage field still points to the old
            // object. sceneIndex below therefore still holds the target, while later SceneLoaders
            // find no pending load.
            storage.clear();

            // The Application loads the Scene in the background as the current Scene runs.
            var asyncOp = SceneManager.LoadSceneAsync(storage.sceneIndex);
            // While the asynchronous operation to load the new scene is not yet complete, continue waiting until it's done.
            while (!asyncOp.isDone)
            {
                yield return null;
            }
        }
    }
}
