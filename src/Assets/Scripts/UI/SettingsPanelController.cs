/*
 * Settings panel. On Awake it loads FX volume, music volume and language from the repository into
 * its controls, and each save handler writes one control back. A menu found through the Menu tag
 * is optional: when present, music changes reach its audio at once and closing frees its panel
 * flag. HidePanel starts the closing animation; ClosePanel tells MenuSwithcer and destroys the
 * panel.
 */
using System.Linq;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class SettingsPanelController : MonoBehaviour
    {

        public Slider FxSlider;
        public Slider MusicSlider;
        public Dropdown LanguageDropdown;
        private Animator _animator;
        private const string CommonUpgradePanelAnimState = "CommonUpgradePanelAnimState";
        private Menu _menu;
        // Use this for initialization
        void Awake()
        {
            // FirstOrDefault yields null rather than throwing when no Menu object exists, so the
            // panel also works outside the menu scene. Both later uses of _menu check for null.
            var menuObject = GameObject.FindGameObjectsWithTag("Menu").FirstOrDefault();
            if (menuObject != null)
            {
                _menu = menuObject.GetComponent<Menu>();
            }
            FxSlider.value = Repository.Repository.GetFXVolume();
            MusicSlider.value = Repository.Repository.GetMusicVolume();
            LanguageDropdown.value = Repository.Repository.GetLanguage();
            _animator = GetComponent<Animator>();
            // The panel starts in animation state 0; HidePanel moves it to 1.
            _animator.SetInteger(CommonUpgradePanelAnimState, 0);
        }

        public void SaveFX()
        {
            Repository.Repository.SaveFXVolume(FxSlider.value);
        }

        public void SaveMusic()
        {
            Repository.Repository.SaveMusicVolume(MusicSlider.value);
            if (_menu != null)
            {
                _menu.UpdateMusicVolume();
            }
        }

        public void SaveLanguage()
        {
            // The language goes through LocalizationProvider rather than straight to the
            // repository, so the provider applies the change itself.
            LocalizationProvider.SetLanguage(LanguageDropdown.value);
        }

        public void ClosePanel()
        {
            MenuSwithcer.GetInstance().CloseSettings();
            if (_menu != null)
            {
                _menu.UpgradePanelOpened = false;
            }
            Destroy(transform.gameObject);
        }

        public void HidePanel()
        {
            _animator.SetInteger(CommonUpgradePanelAnimState, 1);
        }
    }
}
