/*
 * Wraps one feed unit for binding. It copies the model's fields and prefixes Cor with "#" to form
 * a colour string, and wraps each publication with the unit's colour as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRix.Models;

namespace EvraRix.ViewModel
{
    public class FeedUnidadeViewModel : ViewModelBase<FeedUnidade>
    {
        public FeedUnidadeViewModel(FeedUnidade model, bool userOn = false)
        {
            Model = model;
            Id = Model.Id;
            Titulo = model.Titulo;
            Cor = $"#{model.Cor}";
            Ativo = model.Ativo;
            ModifiedAt = model.ModifiedAt;
            UserOn = userOn;
            // A unit without a publications list keeps Publicacoes null. Its publications take the
            // login state from App.LoginStatico, not from userOn.
            if (model.Publicacoes != null)
                Publicacoes = model.Publicacoes.Select(p => new PublicacaoUnidadeViewModel(p, model.Cor, App.LoginStatico != null)).ToList();
        }

        #region Properties
        public Guid Id { get; set; }
        public string Titulo { get; set; }
        public string Cor { get; set; }
        public bool Ativo { get; set; }
        public DateTime ModifiedAt { get; set; }
        #endregion

        #region Model
        public List<PublicacaoUnidadeViewModel> Publicacoes { get; set; }

        #endregion
    }
}
