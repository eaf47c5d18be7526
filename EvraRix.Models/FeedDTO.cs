/*
 * Models the news feed: a root holds feed units, and each unit holds publications; a separate type
 * holds a gallery of captioned images. Lists marked Ignore stay in memory. Publications link to
 * their owner through PublicacaoUnidadeId. Read is stored in the database but left out of JSON, so
 * it holds local state only, and PublicacaoRepository.Insert carries it over when a stored
 * publication is rewritten.
 */
using SQLite;

using System;
using System.Collections.Generic;

namespace EvraRix.Models
{
    public class FeedDTO : EntityBase
    {
        public FeedDTO()
        {
            this.Unidades = new List<FeedUnidade>();
            this.PublicacoesRemovidas = new List<Guid>();
        }

        [Ignore]
        public List<FeedUnidade> Unidades { get; set; }

        [Ignore]
        public List<Guid> PublicacoesRemovidas { get; set; }
    }

    [Table("FeedUnidade")]
    public class FeedUnidade : EntityBase
    {
        public string Titulo { get; set; }

        public string Cor { get; set; }

        public bool Ativo { get; set; }

        public DateTime ModifiedAt { get; set; }

        [Ignore]
        public List<PublicacaoUnidade> Publicacoes { get; set; }

        public FeedUnidade()
        {
        }
    }

    [Table("Publicacao")]
    public class PublicacaoUnidade : EntityBase
    {
        public string Titulo { get; set; }

        public string Resumo { get; set; }

        public string Texto { get; set; }

        public DateTime DataPublicacao { get; set; }

        public string ImagemPrincipal { get; set; }

        public DateTime ModifiedAt { get; set; }

        public string EmailsDeResposta { get; set; }

        public string Tipo { get; set; }

        /// <summary>
        /// Relation Id that PublicacaoRepository.GetByIdRel filters on.
        /// </summary>
        public Guid PublicacaoUnidadeId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool Read { get; set; }

        public PublicacaoUnidade()
        {
        }
    }

    /// <summary>
    /// Does not derive from EntityBase, so RepositoryBase cannot store it; it travels inside
    /// ImageGalleryDTO.Images, which is marked Ignore. JsonProperty ties each property to its
    /// lowercase JSON key.
    /// </summary>
    public class ImageGallery
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public Guid id { get; set; }

        [Newtonsoft.Json.JsonProperty("imagem")]
        public string imagem { get; set; }

        [Newtonsoft.Json.JsonProperty("legenda")]
        public string legenda { get; set; }
    }

    public class ImageGalleryDTO : EntityBase
    {
        public ImageGalleryDTO()
        {
            this.Images = new List<ImageGallery>();
        }

        [Ignore]
        public List<ImageGallery> Images { get; set; }
    }
}
