namespace EvraRix.Models
{
    /// <summary>
    /// Builds every repository on the same dbPath, each with its own connection, so creating this
    /// class creates or migrates all the tables.
    /// </summary>
    public class UnitOfWork
    {
        /// <summary>
        /// Gets or sets the user rep.
        /// </summary>
        /// <value>
        /// The user rep.
        /// </value>
        public UserRepository UserRep { get; set; }

        /// <summary>
        /// Gets or sets the service rep.
        /// </summary>
        /// <value>
        /// The service rep.
        /// </value>
        public ServiceRepository ServiceRep { get; set; }

        public EventoRepository EventoRep { get; set; }

        public EventoCatRepository EventoCatRep { get; set; }

        public CalendarioRepository CalendRep { get; set; }

        public MenuUnidadeRepository MenuUnidadeRep { get; set; }

        public CardapioRepository CardapioRep { get; set; }

        public MenuRepository MenuRep { get; set; }

        public ContatoRepository ContatoRep { get; set; }

        public PublicacaoRepository PubRep { get; set; }

        public FeedUnidadeRepository FeedRep { get; set; }

        public NotifyRepository NotiRep { get; set; }

        public SettingsRepository SettingsRep { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitOfWork"/> class.
        /// </summary>
        /// <param name="dbPath">The database path.</param>
        public UnitOfWork(string dbPath)
        {
            this.UserRep = new UserRepository(dbPath);
            this.ServiceRep = new ServiceRepository(dbPath);
            this.EventoCatRep = new EventoCatRepository(dbPath);
            this.EventoRep = new EventoRepository(dbPath);
            this.CalendRep = new CalendarioRepository(dbPath);
            this.MenuUnidadeRep = new MenuUnidadeRepository(dbPath);
            this.CardapioRep = new CardapioRepository(dbPath);
            this.MenuRep = new MenuRepository(dbPath);
            this.ContatoRep = new ContatoRepository(dbPath);
            this.PubRep = new PublicacaoRepository(dbPath);
            this.FeedRep = new FeedUnidadeRepository(dbPath);
            this.NotiRep = new NotifyRepository(dbPath);
            // The settings repository seeds the default settings if its table is empty.
            this.SettingsRep = new SettingsRepository(dbPath);
        }
    }
}
