/*
 * Hosts an AccountOperationControl that fills the panel and hooks its zgu member into the panel's
 * search. Theme changes, refreshes and teardown are forwarded to that control, and a refresh runs
 * only when the base populate leaves the panel in the POPULATE state. Account names travel both
 * ways by linking. Outgoing, the login of the first selected row is sent, or "All" when nothing is
 * selected. Incoming, the name is parsed into a filter that the control applies.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Localization;
using OrderEntry;


namespace Panels
{
    /// <summary>
    ///     Панель операций с аккаунтами
    /// </summary>
    [ControlName("AccountOperationPanel")]
    public partial class AccountOperationPanel : ApplicationPanel
    {
        #region | Инициализация |

        public AccountOperationPanel(AppContext2.AppContext FApp)
            : base(AppContext2.AppContext.CurrentUser())
        {
            ahry = FApp;

            ahlo = false;
            ahkl = true;
            // jbInit runs before afrb is created, so anything it does must not depend on the
            // control.
            jbInit();
            UpdatePanelName();

            //Таблица
            afrb = new AccountOperationControl(this);
            afrb.Dock = DockStyle.Fill;
            Controls.Add(afrb);

            //Таблица. Поиск
            InitializeSearchControl(afrb.zgu, null);
            ResizePanel(900, 375);
            CenterOnOwner();
            HelpTopic = "AccountOperation.helpIndex";
        }

        public override void jbInit()
        {
            BuildPopupMenu(true);
            ProcessHotkeysMenu();
        }

        #endregion | Инициализация |

        #region | Темы |

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            //Обновляем таблицу
            if (afrb != null)
            {
                afrb.ThemeChanged();
            }
        }

        #endregion | Темы |

        public override string PanelHeader
        {
            get
            {
                return Localizer.GetString("panel.AccountOperationPanel");
            }
        }

        #region | Обновление информации |

        public override void populate()
        {
            base.populate();
            // base.populate decides the resulting state, and any state other than POPULATE leaves
            // the table untouched.
            if (ahlh != PanelState.POPULATE)
            {
                return;
            }
            //Обновление данных в таблице
            if (afrb != null)
            {
                afrb.zhf();
            }
        }

        /// <summary>
        /// Передача выбранного аккаунта по связке
        /// </summary>
        public void OnAccountSelected(object sender, MouseEventArgs e)
        {

            string AccountName = null;
            //Получаем имя аккаунта из первой выделенной строки
            if (afrb.zgu.apte.Count > 0)
            {
                AccountListItem c;
                //apte - список выделенных строк.
                c = afrb.zgu.apte[0].tfy as AccountListItem;
                // If the first row's item is not an AccountListItem or has no aqgd, AccountName
                // stays null and nothing is sent. This differs from an empty selection, which
                // sends "All".
                if (c != null && c.aqgd != null)
                {
                    AccountName = (afrb.zgu.apte[0].tfy as AccountListItem).aqgd.AccountLogin;
                }
                //Если имя аккаунта не «пустое», то передаём его по связке
                if (AccountName != null)
                {
                    AccountLinking_Out(AccountName);
                }
            }
            else
            //если ничего не выделено, тогда передаём по связке все аккаунты
            {
                // An empty selection is passed on as the literal "All", not as null or an empty
                // name.
                AccountLinking_Out("All");
            }
        }

        #endregion | Обновление инфы |

        #region | Работа с лэйаутом |

        public override String ToString()
        {
            // Returns a fixed identifier, unlike PanelHeader, which is looked up through
            // Localizer.
            return "NAMEACCOUNTOPERATIONPANEL";
        }

        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        public override void destroy()
        {
            base.destroy();
            // Clearing afrb after zhd means a second destroy call skips the control's cleanup.
            if (afrb != null)
            {
                afrb.zhd();
                afrb = null;
            }
        }

        #endregion | Разное |

        #region Linking

        public override void AccountLinking_In(String account, ApplicationPanel app = null)
        {
            // The base handling runs first, and the parsed filter (built with argument 1) then
            // starts the control's data fetch.
            base.AccountLinking_In(account, app);

            //Запускаем выборку данных по счету
            afrb.zhl(ParseAccountFilter(account, 1));
        }

        #endregion
    }
}
