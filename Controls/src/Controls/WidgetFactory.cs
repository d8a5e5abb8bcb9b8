using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Windows.Forms;
using ManagedInterface;
using ControllersWrapper;
using ToolsCsharp;
using WeldeTor;

namespace Controls
{
    /// <summary>
    /// Being MarshalByRefObject, the factory is used by remote callers through a proxy, so its
    /// public counters and methods are reached across that boundary.
    /// </summary>
    [Serializable()]
    public class WidgetFactory : MarshalByRefObject, CSharpIWidgetFactory
    {
        /// <summary>
        /// Constructeur de la factory
        /// </summary>
        /// <param name="_toolbar"></param>
        public WidgetFactory(Toolbar _toolbar)
        {
            toolbar = _toolbar;
        }

        #region champs et propriétés
        
        private Toolbar toolbar = null;
        public int widgetSearchPanelCount = 0;
        public int widgetServicePanelCount = 0;
        public int widgetSettingPanelCount = 0;

        private LinkedList<Widget> _widgets = new LinkedList<Widget>();
        private Dictionary<string, Widget> _widgetsById = new Dictionary<string, Widget>();

        #endregion

        //*************************************************  public **********************************************************/
        #region Gestion des Widgets
        /// <summary>
        /// Ajoute un Widget à la collection.
        /// </summary>
        /// <param name="widget"></param>
        public void addWidget(Widget widget)
        {
            // Every failure, including a null widget or a null id, is logged and swallowed; the
            // caller gets no exception and the counters may be only partly updated.
            try
            {
                this._widgets.AddLast(widget);
                // A second widget with an existing id replaces the first in the id index, but both
                // stay in _widgets, so getWidgetByControl can still find the older one.
                if (_widgetsById.ContainsKey(widget.id))
                    _widgetsById[widget.id] = widget;
                else
                    _widgetsById.Add(widget.id, widget);

                Log.DBG("WidgetFactory::addWidget: " + widget.id);
                
                // Only the "search", "services" and "settings" contexts are counted; any other
                // context, including null, adds to no counter, and removeWidget must use the same
                // three strings or the counts drift.
                switch (widget.Context)
                {
                    case "search":
                        widgetSearchPanelCount++;
                        break;
                    case "services":
                        widgetServicePanelCount++;
                        break;
                    case "settings":
                        widgetSettingPanelCount++;
                        break;
                }

            }
            catch (Exception ex)
            {
                Log.logException("Erreur dans WidgetFactory::addWidget ", ex);
            }
        }

        /// <summary>
        /// Supprime un Widget de la collection.
        /// </summary>
        /// <param name="widget"></param>
        public void removeWidget(Widget widget)
        {
            try
            {
                // Removal is not checked: removing a widget that was never added still decrements
                // its context counter, so a count can go below zero.
                this._widgets.Remove(widget);
                this._widgetsById.Remove(widget.id);
                
                Log.DBG("WidgetFactory::removeWidget: " + widget.id);

                switch (widget.Context)
                {
                    case "search":
                        widgetSearchPanelCount--;
                        break;
                    case "services":
                        widgetServicePanelCount--;
                        break;
                    case "settings":
                        widgetSettingPanelCount--;
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.logException("Erreur dans WidgetFactory::removeWidget ", ex);
            }
        }

        /// <summary>
        /// Retourne le Widget dont le contrôle graphique est celui référencé.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public Widget getWidgetByControl(Control control)
        {
            Widget widget = null;
            try
            {
                // This is a linear scan in insertion order, and the first match wins.
                foreach (Widget item in _widgets)
                {
                    // Casting both sides to object forces a reference comparison, so a match means
                    // the very same control instance, whatever == overloads the types may have.
                    if ((object)item.getGraphicalWidget() == (object)control)
                    {
                        widget = item;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.logException("Erreur dans WidgetFactory::getWidgetByControl ", ex);
            }
            return widget;
        }

        /// <summary>
        /// Retourne un widget par son ID.
        /// </summary>
        /// <param name="_id"></param>
        /// <returns></returns>
        public Widget getWidgetById(string _id)
        {
            try
            {
                // A missing id throws KeyNotFoundException, which is logged here and turned into a
                // null return; a null id also throws and ends the same way.
                return _widgetsById[_id];
            }
            catch (Exception ex)
            {
                Log.logException("Erreur dans WidgetFactory::getWidgetById ", ex);
            }
            return null;
        }

        #endregion

        #region Création des Widgets

        public CSharpIButton createButton(CButtonWrapper _CButtonWrapper, string context, string typeOf, string id)
        {
            Log.DBG("WidgetFactory::createButton: " + context+"_"+typeOf);
            Button b = new Button(_CButtonWrapper, this.toolbar, context, typeOf, id);
            addWidget(b);
            return b;
        }

        /// <summary>
        /// Création de l'editbox sur la barre d'outils
        /// </summary>
        /// <param name="_CEditBoxWrapper">le wrapper editbox</param>
        /// <param name="context">le contexte (search)</param>
        /// <param name="typeOf">le type (editbox)</param>
        /// <param name="id">l'id de controle editbox</param>
        /// <returns></returns>
        public CSharpIEditBox createEditBox(CEditBoxWrapper _CEditBoxWrapper, string context, string typeOf, string id)
        {
            EditBox editBox = new EditBox(_CEditBoxWrapper, this.toolbar, context, id);
            // The toolbar keeps a single edit box reference, so creating a second one replaces the
            // first as the toolbar's editBox while both stay registered as widgets.
            this.toolbar.editBox = editBox;
            addWidget(editBox);
            return editBox;
        }

        public CSharpIDropDown createDropDown(CDropDownWrapper _CDropDownWrapper, string context, string typeOf, string id)
        {
            DropDown d = new DropDown(_CDropDownWrapper, this.toolbar, context, typeOf, id);
            addWidget(d);
            return d;
        }

        public CSharpIDropDownButton createDropDownButton(CDropDownButtonWrapper _CDropDownButtonWrapper, string context, string typeOf, string id)
        {
            DropDownButton d = new DropDownButton(_CDropDownButtonWrapper, this.toolbar, context, typeOf, id);
            addWidget(d);
            return d;
        }

        /// <summary>
        /// Crée une popup web de la vue et la confie au WebPopupManager ; sa fenêtre naît dans le
        /// thread de la toolbar.
        /// </summary>
        public CSharpIWebPopup createWebPopup()
        {
            if (toolbar.needInvoke())
                return (CSharpIWebPopup)toolbar.getInvoker().Invoke(new Func<CSharpIWebPopup>(createWebPopup));
            WebPopup popup = new WebPopup(toolbar.viewID);
            WebPopupManager.instance().addWebPopup(toolbar.viewID, popup);
            return popup;
        }

        public WebPopup getWebPopup()
        {
            WebPopup popup = WebPopupManager.instance().getWebPopup(toolbar.viewID);
            return popup != null ? popup : (WebPopup)createWebPopup();
        }
      
        #endregion

        #region Gestion de la View
        
        private delegate void _delegatedNoParam();
        private delegate void _delegatedStringParam(string context);


        public void initView()
        {
            // Chevron and layout work must run on the interface thread; from another thread the
            // call is marshalled and re-enters this method there.
            if (toolbar.needInvoke())
            {
                _delegatedNoParam p = delegate() { initView(); };
                // Invoke blocks the calling thread until the view is initialised on the interface
                // thread.
                toolbar.getInvoker().Invoke(p);
                return;
            }
            toolbar.serviceChevron.updateServices();
            toolbar.globalChevron.checkChevronButtonVisibility();
        }

        /// <summary>
        /// Force le rafraichissement global (apres le changement de style par exemple)
        /// </summary>
        public void globalRefresh()
        {
            // needInvoke sits inside the try, so a failure while marshalling is logged and
            // swallowed too.
            try
            {
                if (toolbar.needInvoke())
                {
                    _delegatedNoParam p = delegate() { globalRefresh(); };
                    // BeginInvoke does not wait, so globalRefresh returns before the refresh has
                    // happened when called off the interface thread.
                    toolbar.getInvoker().BeginInvoke(p);
                    return;
                }
                Log.DBG("WidgetFactory::globalRefresh ");

                // Rafraichir le chevron des services
                toolbar.serviceChevron.buttonStyleChanged();
                    
                // Vérifier si le chevron global des contextes doit s'afficher
                toolbar.globalChevron.checkChevronButtonVisibility();
                    
                // Ajuster la largeur du widget chevron global contextes aux widgets (et réciproquement)
                toolbar.globalChevron.reajustContextWidth();

                // Ajuster la taille du flow layout au panel Widget
                toolbar.orangeFlowLayoutPanelSearch.Width = toolbar.orangeSearchPanel.Width;
                
            }
            catch (Exception ex)
            {
                Log.logException("Erreur dans GlobalRefresh ", ex);
            }
        }

        /// <summary>
        /// Rafraichit les widgets box situés dans le context passé en paramètre.
        /// </summary>
        /// <param name="context"></param>
        public void refreshBox(string context)
        {
            if (toolbar.needInvoke())
            {
                // The context is passed through but is never used by the body below; every chevron
                // is checked whatever the context.
                toolbar.getInvoker().Invoke(new _delegatedStringParam(refreshBox), new object[] { context });
                return;
            }
            //mise a jour ou pas du chevron des services
            toolbar.serviceChevron.checkChevronButtonVisibility();

            // Visibility is checked before the width is readjusted, the same order as in
            // globalRefresh.
            toolbar.globalChevron.checkChevronButtonVisibility();
            toolbar.globalChevron.reajustContextWidth();
        }

        #endregion

    }
}
