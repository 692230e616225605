/*
 * Catalogue screen with three tabs (roles, talents and bombs), each split into pages. The
 * controller builds all entries on the first Show. OnClickTagBtn switches tab, rebuilds the page
 * buttons through LoadSwitchBtn and opens the first page, and OnClickSwitchBtn activates only the
 * entries of the chosen page. Later Show calls reuse the built entries and return to the first
 * tab.
 */
using DG.Tweening;
using VelroVia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IllustrationsPanel : BaseView, IFindComponent, IReferenceViewComponent
{
    public enum TagBtnType
    {
        Role,
        Talent,
        Bomb
    }

    public Button ReturnBtn;
    public HorizontalLayoutGroup SwitchGroup;
    public GridLayoutGroup RoleGroup;
    public MyScroll Scroll;
    public VerticalLayoutGroup TagGroup;
    public VerticalLayoutGroup ShowInfoGroup;
    /// <summary>
    /// Sets the tab order: CurrentTag indexes this array, and LoadTags makes one button per entry,
    /// labelled from TagBtnNames.
    /// </summary>
    public readonly TagBtnType[] _tags = new TagBtnType[] { TagBtnType.Role, TagBtnType.Talent, TagBtnType.Bomb };
    public readonly Dictionary<TagBtnType, string> TagBtnNames = new Dictionary<TagBtnType, string>()
    {
        {TagBtnType.Role,"角色" },
        {TagBtnType.Talent,"天赋" },
        {TagBtnType.Bomb,"炸弹" },
    };
    /// <summary>
    /// Entries per page: roles fill a grid of eight, while talent and bomb rows come four to a
    /// page.
    /// </summary>
    private int _roleCountInPage = 8;
    private int _infoCountInPage = 4;
    /// <summary>
    /// Starts empty rather than null so the first LoadSwitchBtn can loop over it. It is null
    /// whenever the current tab fits on one page.
    /// </summary>
    private Button[] _switchBtns = new Button[0];
    private Button[] _tagBtns;
    private bool _isInit;

    public IllustrationsPanelController MyController { get; private set; }

    protected override BaseViewController CreateController()
    {
        MyController = new IllustrationsPanelController();
        // Hooks the return button while the controller is created, so ReturnBtn must already be
        // assigned by then.
        ReferenceViewComponent();
        return MyController;
    }

    public int CurrentTag { get; private set; }
    public int CurrentPage { get; private set; }
    public int MaxPage { get; private set; }

    public void FindChildComponent()
    {
        ReturnBtn = transform.FindChild<Button>("ReturnBtn");
        SwitchGroup = transform.FindChild<HorizontalLayoutGroup>("SwitchGroup");
        RoleGroup = transform.FindChild<GridLayoutGroup>("RoleGroup");
        Scroll = RoleGroup.GetComponent<MyScroll>();
        TagGroup = transform.FindChild<VerticalLayoutGroup>("TagGroup");
        ShowInfoGroup = transform.FindChild<VerticalLayoutGroup>("ShowInfoGroup");
    }

    public void ReferenceViewComponent()
    {
        Tools.AddAnimListener(ReturnBtn, OnClickReturn, ButtonClickAnim.ButtonIdleAnimType.Normal1);
    }

    public override void Show()
    {
        base.Show();
        // LoadAll ends by opening the first tab, so only later shows call OnClickTagBtn here.
        if (!_isInit)
        {
            MyController.LoadAll();
            _isInit = true;
        }
        else
        {
            OnClickTagBtn(0);
        }
    }

    public void LoadSwitchBtn()
    {
        // Old page buttons are destroyed before the new count is worked out.
        if (_switchBtns != null)
        {
            foreach (var item in _switchBtns)
            {
                Destroy(item.gameObject);
            }
            _switchBtns = null;
        }

        int length = 1;
        int pages = 1;
        switch (_tags[CurrentTag])
        {
            case TagBtnType.Role:
                length = MyController.Roles.Length;
                // The page count rounds up: 19 roles at 8 per page give 2 full pages plus 1 for
                // the remainder, 3 in all, while 16 roles give exactly 2.
                pages = length / _roleCountInPage;
                pages += length % _roleCountInPage == 0 ? 0 : 1;
                break;
            case TagBtnType.Talent:
                length = MyController.Talents.Length;
                pages = length / _infoCountInPage;
                pages += length % _infoCountInPage == 0 ? 0 : 1;
                break;
            case TagBtnType.Bomb:
                length = MyController.Bombs.Length;
                pages = length / _infoCountInPage;
                pages += length % _infoCountInPage == 0 ? 0 : 1;
                break;
            default:
                break;
        }

        // One page or fewer needs no page buttons, so _switchBtns stays null.
        if (pages <= 1)
        {
            return;
        }

        _switchBtns = new Button[pages];
        for (int i = 0; i < pages; i++)
        {
            // Copies the loop index so each button's listener keeps its own page number. The label
            // counts from 1.
            int page = i;
            _switchBtns[i] = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject("SwitchBtn").GetComponent<Button>();
            _switchBtns[i].transform.SetParent(SwitchGroup.transform, false);
            _switchBtns[i].onClick.AddListener(() => OnClickSwitchBtn(page));
            _switchBtns[i].GetComponentInChildren<Text>().text = (page + 1).ToString();
        }

    }

    public void LoadTags()
    {
        if (_tagBtns != null)
        {
            for (int i = 0; i < _tagBtns.Length; i++)
            {
                Destroy(_tagBtns[i].gameObject);
            }
            _tagBtns = null;
        }

        _tagBtns = new Button[_tags.Length];

        for (int i = 0; i < _tags.Length; i++)
        {
            // Copies the index per button, just as for the page buttons.
            int tagIndex = i;
            _tagBtns[i] = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject("tagBtn").GetComponent<Button>();
            _tagBtns[i].transform.SetParent(TagGroup.transform, false);
            _tagBtns[i].onClick.AddListener(() => OnClickTagBtn(tagIndex));
            _tagBtns[i].GetComponentInChildren<Text>().text = TagBtnNames[_tags[i]];
        }
    }

    public void OnClickSwitchBtn(int page)
    {
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");

        if (page < 0)
        {
            page = 0;
        }

        CurrentPage = page;

        switch (_tags[CurrentTag])
        {
            case TagBtnType.Role:
                int order = 0;
                for (int i = 0; i < MyController.Roles.Length; i++)
                {
                    // Shows the entries from page × size up to the next page's start; for example,
                    // page 1 of roles shows indices 8 to 15.
                    if (i >= CurrentPage * _roleCountInPage && i < (CurrentPage + 1) * _roleCountInPage)
                    {
                        MyController.Roles[i].gameObject.SetActive(true);
                        MyController.Roles[i].UpdateShow();
                        // Visible roles grow from zero scale to 0.9 over 0.2 s, each starting 0.1
                        // s after the one before it on the page.
                        MyController.Roles[i].transform.localScale = Vector3.zero;
                        MyController.Roles[i].transform.DOScale(new Vector3(0.9f, 0.9f, 1), 0.2f).SetDelay(order++ * 0.1f).SetAutoKill();
                    }
                    else
                    {
                        MyController.Roles[i].gameObject.SetActive(false);
                    }
                }
                break;
            case TagBtnType.Talent:
                for (int i = 0; i < MyController.Talents.Length; i++)
                {
                    if (i >= CurrentPage * _infoCountInPage && i < (CurrentPage + 1) * _infoCountInPage)
                    {
                        MyController.Talents[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        MyController.Talents[i].gameObject.SetActive(false);
                    }
                }
                break;
            case TagBtnType.Bomb:
                for (int i = 0; i < MyController.Bombs.Length; i++)
                {
                    if (i >= CurrentPage * _infoCountInPage && i < (CurrentPage + 1) * _infoCountInPage)
                    {
                        MyController.Bombs[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        MyController.Bombs[i].gameObject.SetActive(false);
                    }
                }
                break;
            default:
                break;
        }

        // The selected page button gets the checked sprite and the others the normal one.
        if (_switchBtns != null)
        {
            for (int i = 0; i < _switchBtns.Length; i++)
            {
                if (i == CurrentPage)
                {
                    _switchBtns[i].image.sprite = Tools.LoadUiSprite("btn_number_checkbox");
                }
                else
                {
                    _switchBtns[i].image.sprite = Tools.LoadUiSprite("btn_number_normal");
                }
            }
        }
    }

    public void OnClickTagBtn(int index)
    {
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");

        if (index < 0)
        {
            index = 0;
        }

        CurrentTag = index;

        switch (_tags[CurrentTag])
        {
            case TagBtnType.Role:
                RoleGroup.gameObject.SetActive(true);
                ShowInfoGroup.gameObject.SetActive(false);
                break;
            // Talents and bombs share ShowInfoGroup, so the other list is hidden here.
            // OnClickSwitchBtn(0) below then narrows the chosen list to its first page.
            case TagBtnType.Talent:
                RoleGroup.gameObject.SetActive(false);
                ShowInfoGroup.gameObject.SetActive(true);
                foreach (var item in MyController.Bombs)
                {
                    item.gameObject.SetActive(false);
                }
                break;
            case TagBtnType.Bomb:
                RoleGroup.gameObject.SetActive(false);
                ShowInfoGroup.gameObject.SetActive(true);
                foreach (var item in MyController.Talents)
                {
                    item.gameObject.SetActive(false);
                }
                break;
            default:
                break;
        }

        for (int i = 0; i < _tagBtns.Length; i++)
        {
            if (i == CurrentTag)
            {
                // The selected tab shows yellow and the others blue.
                _tagBtns[i].image.sprite = Tools.LoadUiSprite("btn_yellow");
            }
            else
            {
                _tagBtns[i].image.sprite = Tools.LoadUiSprite("btn_blue");
            }
        }

        // Page buttons are rebuilt for the new tab before its first page opens, because
        // OnClickSwitchBtn highlights through _switchBtns.
        LoadSwitchBtn();
        OnClickSwitchBtn(0);
    }

    public void OnClickReturn()
    {
        MyController.OnClickReturn();
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");
    }

    public void ClosePanel()
    {
        UiTransitionMgr.Play(() =>
        {
            MonoSingleton<UIMgr>.Instance.CloseUI(ViewKey);
        });
    }
}
