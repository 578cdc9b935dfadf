using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TreeDashboard
{
    /// <summary>
    /// Classe abstraite représentant un noeud dans l'arbre des items du dashboard.
    /// </summary>
    public abstract class TreeNodeViewModel : BaseViewModel
    {
        /// <summary>
        /// Liste des enfants.
        /// </summary>
        protected abstract IList<TreeNodeViewModel> Children { get; }

        /// <summary>
        /// Indique si le noeud est sélectionné.
        /// </summary>
        private bool? _isChecked = false;

        /// <summary>
        /// Parent (null pour categories).
        /// </summary>
        protected TreeNodeViewModel Parent { get; }

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="parent">Noeud parent.</param>
        /// <param name="context">Contexte.</param>
        /// <param name="dashboard">Dashboard parent.</param>
        protected TreeNodeViewModel(TreeNodeViewModel parent, IAnalysisContextWordUi context, TreeDashboardViewModel dashboard)
        {
            Context = context;
            Dashboard = dashboard;
            Parent = parent;
        }

        /// <summary>
        /// Contexte.
        /// </summary>
        protected IAnalysisContextWordUi Context { get; set; }

        /// <summary>
        /// Dashboard parent.
        /// </summary>
        public TreeDashboardViewModel Dashboard { get; }

        /// <summary>
        /// Gestionnaire de navigation dans le document courant, issu du contexte.
        /// </summary>
        protected DocumentNavigation Navigation => Context.Navigation;

        /// <summary>
        /// Tokens.
        /// </summary>
        protected Dictionary<int, Token> AllDocumentTokens => ((IAnalysisContext)Context).AllDocumentTokens;

        /// <summary>
        /// Indique si le noeud est sélectionné.
        /// </summary>
        public bool? IsChecked
        {
            // Three-state check: true and false are uniform states, null means the children
            // disagree.
            get { return _isChecked; }
            set
            {
                // Skipping unchanged values avoids a cascade and a dashboard notification that
                // would change nothing.
                if (value == _isChecked) return;
                // A user change pushes the value down to the children and lets the parent
                // recompute its mixed state.
                SetIsChecked(value, true, true);
                Dashboard.NotifyCheckedItemsChanged();
            }
        }

        /// <summary>
        /// Récupère la liste des items sélectionnés.
        /// </summary>
        /// <param name="itemList">Liste à remplir.</param>
        /// <param name="currentDocumentOnly">Ajouter uniquement ceux caractéristiques du document courant.</param>
        public void GetCheckedtems(List<ItemNodeViewModel> itemList, bool currentDocumentOnly)
        {
            if (Children == null) return;
            foreach (var node in Children)
            {
                // Only an explicit false is skipped; a mixed (null) branch is still walked,
                // because some of its descendants may be checked.
                if (node.IsChecked.HasValue && !node.IsChecked.Value) continue;
                // Item nodes are collected as-is and not descended into; every other checked or
                // mixed node is walked recursively.
                if (node is ItemNodeViewModel)
                {
                    var itemVm = ((ItemNodeViewModel) node).ItemViewModel;
                    if (!currentDocumentOnly || itemVm.IsFromCurrentDocument)
                        itemList.Add((ItemNodeViewModel)node);
                }
                else node.GetCheckedtems(itemList, currentDocumentOnly);
            }
        }

        /// <summary>
        /// Indique si le noeud est une feuille de l'arbre.
        /// </summary>
        protected virtual bool IsLeafNode => false;

        /// <summary>
        /// Mise à jour de la propriété IsChecked.
        /// </summary>
        /// <param name="value">Valeur.</param>
        /// <param name="updateChildren">Indique s'il il faut mettre à jour le statut des enfants.</param>
        /// <param name="updateParent">Indique s'il il faut mettre à jour le statut du parent.</param>
        public virtual void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            _isChecked = value;

            // A null value is never pushed down, since it only summarizes the children and must
            // not overwrite their own states.
            if (updateChildren && !IsLeafNode && _isChecked.HasValue)
            {
                // Children are called with updateParent false, so this node is not recomputed once
                // per child while the cascade is running.
                Children?.ForEach(c => c.SetIsChecked(_isChecked, true, false));
            }

            // The recomputation climbs to the root, because each parent's VerifyCheckState calls
            // SetIsChecked with updateParent true.
            if (updateParent) Parent?.VerifyCheckState();
            OnPropertyChanged(nameof(IsChecked));
        }

        /// <summary>
        /// Met à jour le statut de ce noeud avec celui des enfants.
        /// </summary>
        protected void VerifyCheckState()
        {
            // With no children, the loop never runs and the node becomes unchecked.
            bool? state = false;
            var first = true;
            foreach (var node in Children)
            {
                var current = node.IsChecked;
                if (first)
                {
                    state = current;
                    first = false;
                }
                else
                {
                    // As soon as one child differs from the first, the result is mixed, and the
                    // remaining children need not be compared.
                    if (state != current)
                    {
                        state = null;
                        break;
                    }
                }
            }

            // updateChildren is false here so that a computed state is not pushed back down and
            // does not overwrite the children it was derived from.
            SetIsChecked(state, false, true);
        }
    }
}
