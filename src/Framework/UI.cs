using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;

/// <summary>
/// The UI context stack. Push pauses the top view and enters the new one (InitOnce the first
/// time a view instance is used); Pop exits the top view and resumes the one below.
/// </summary>
public class ContextManager : Singleton<ContextManager>
{
    public Stack<BaseContext> ContextStack = new Stack<BaseContext>();

    public void Push(BaseContext nextContext)
    {
        if (ContextStack.Count != 0)
        {
            BaseContext curContext = ContextStack.Peek();
            BaseView curView = Singleton<UIManager>.Instance.GetView(curContext.ViewType);
            if (curView != null)
            {
                curView.OnPause(curContext);
            }
        }
        ContextStack.Push(nextContext);
        BaseView nextView = Singleton<UIManager>.Instance.GetSingleUI(nextContext.ViewType);
        if (!nextView.inited)
        {
            nextView.inited = true;
            nextView.InitOnce(nextContext);
        }
        nextView.OnEnter(nextContext);
    }

    public void Pop()
    {
        if (ContextStack.Count != 0)
        {
            BaseContext curContext = ContextStack.Pop();
            BaseView curView = Singleton<UIManager>.Instance.GetView(curContext.ViewType);
            if (curView != null)
            {
                curView.exitFrame = Time.frameCount;
                curView.OnExit(curContext);
            }
        }
        if (ContextStack.Count != 0)
        {
            BaseContext lastContext = ContextStack.Peek();
            BaseView lastView = Singleton<UIManager>.Instance.GetView(lastContext.ViewType);
            if (lastView != null)
            {
                lastView.OnResume(lastContext);
            }
        }
    }
}

public class CommonTipContext : BaseContext
{
    public static CommonTipContext Instance;
    public string textKey;
    public bool isWatchAds;
    public bool isEndlessAccounts;
    public bool isBuyDiamond;

    public CommonTipContext() : base(new UIType("View/HomeScene/CommonTipView"))
    {
        Instance = this;
    }
}

public class HomeSceneMainMenuContext : BaseContext
{
    public HomeSceneMainMenuContext() : base(new UIType("View/HomeScene/HomeSceneMainMenuView"))
    {
    }
}

namespace ZendaRa
{
    /// <summary>
    /// A view's prefab path under Resources; Name is its last part and names the view object.
    /// </summary>
    public class UIType
    {
        public string Path;
        public string Name;

        public UIType(string path)
        {
            Path = path;
            Name = path.Substring(path.LastIndexOf('/') + 1);
        }
    }

    public class BaseContext
    {
        public UIType ViewType;

        public BaseContext(UIType viewType)
        {
            ViewType = viewType;
        }
    }

    /// <summary>
    /// Base of the views: OnEnter shows the view, OnExit hides it (views that want a fresh
    /// instance destroy themselves), OnPause and OnResume leave it as it is.
    /// </summary>
    public class BaseView : MonoBehaviour
    {
        internal bool inited;
        internal int exitFrame = -1;

        public virtual void InitOnce(BaseContext context)
        {
        }

        public virtual void OnEnter(BaseContext context)
        {
            gameObject.SetActive(true);
        }

        public virtual void OnExit(BaseContext context)
        {
            gameObject.SetActive(false);
        }

        public virtual void OnPause(BaseContext context)
        {
        }

        public virtual void OnResume(BaseContext context)
        {
        }
    }

    /// <summary>
    /// One component of type T, found in the world or made on a kept (DontDestroyOnLoad) object.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        instance = go.AddComponent<T>();
                    }
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// Builds each view from its prefab under the object tagged UIRoot and keeps one per UIType.
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        private Dictionary<string, BaseView> views = new Dictionary<string, BaseView>();

        public void Init()
        {
            views.Clear();
            Singleton<ContextManager>.Instance.ContextStack.Clear();
        }

        public BaseView GetView(UIType uiType)
        {
            BaseView view;
            if (views.TryGetValue(uiType.Path, out view) && view != null)
            {
                return view;
            }
            return null;
        }

        public BaseView GetSingleUI(UIType uiType)
        {
            BaseView view = GetView(uiType);
            // A view exited this frame may be waiting for its Destroy: a new push gets a new one.
            if (view == null || view.exitFrame == Time.frameCount)
            {
                GameObject prefab = Resources.Load(uiType.Path) as GameObject;
                GameObject go = Instantiate(prefab, GameObject.FindWithTag("UIRoot").transform);
                go.name = uiType.Name;
                view = go.GetComponent<BaseView>();
                views[uiType.Path] = view;
            }
            return view;
        }
    }

    /// <summary>
    /// Rewarded-ad button: labels itself with a localized text and shows an ad on click.
    /// </summary>
    public class ButtonWatchAds : MonoBehaviour
    {
        public void Init(string textKey, Action onRewarded)
        {
            Transform label = transform.Find("Text");
            if (label != null)
            {
                label.GetComponent<Text>().text = LTLocalization.GetText(textKey);
            }
            GetComponent<Button>().onClick.AddListener(() => PluginManager.Instance.ShowRewardAds(onRewarded));
        }
    }

    /// <summary>
    /// Store button: shows the product's price and asks the store to buy it on click.
    /// </summary>
    public class ButtonIap : MonoBehaviour
    {
        public IapProductData product;

        public void Init(IapProductData product)
        {
            this.product = product;
            Transform label = transform.Find("Text");
            if (label != null)
            {
                label.GetComponent<Text>().text = product.price;
            }
            GetComponent<Button>().onClick.AddListener(() => PluginManager.Instance.BuyProduct(this.product.Id));
        }
    }

    public class XJText : MonoBehaviour
    {
        public void Reset(int textKey)
        {
            GetComponent<Text>().text = LTLocalization.GetText(textKey.ToString());
        }
    }
}
