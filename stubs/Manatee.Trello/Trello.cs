// Stand-in for Manatee.Trello (the Trello service): members and their boards come from
// members.json beside it, by user token; each token's boards, lists and cards are kept in a file
// under the app data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Manatee.Trello
{
    public class TrelloAuthorization
    {
        public static TrelloAuthorization Default { get; } = new TrelloAuthorization();
        public string AppKey { get; set; }
        public string UserToken { get; set; }
    }

    public interface IMe
    {
        string UserName { get; }
        IEnumerable<IBoard> Boards { get; }
    }

    public interface IListCollection : IEnumerable<IList>
    {
        Task Refresh(bool force = false, CancellationToken ct = default);
    }

    public interface IBoard
    {
        string Id { get; }
        string Name { get; }
        IListCollection Lists { get; }
    }

    public interface ICardCollection
    {
        Task<ICard> Add(string name);
    }

    public interface IList
    {
        string Id { get; }
        string Name { get; }
        ICardCollection Cards { get; }
    }

    public interface ICard
    {
        DateTime? DueDate { get; set; }
        string Description { get; set; }
        Task Refresh();
    }

    /// <summary>One member's data, as kept in its file.</summary>
    class MemberData
    {
        public string token { get; set; }
        public string userName { get; set; }
        public List<BoardData> boards { get; set; } = new List<BoardData>();
    }

    class BoardData
    {
        public string id { get; set; }
        public string name { get; set; }
        public List<ListData> lists { get; set; } = new List<ListData>();
    }

    class ListData
    {
        public string id { get; set; }
        public string name { get; set; }
        public List<CardData> cards { get; set; } = new List<CardData>();
    }

    class CardData
    {
        public string id { get; set; }
        public string name { get; set; }
        public DateTime? due { get; set; }
        public string desc { get; set; }
    }

    /// <summary>The file of the authorised token's member, seeded from members.json.</summary>
    class Store
    {
        readonly string path;

        public Store()
        {
            // Data comes from a file in the app data folder, seeded once from the embedded
            // members.json, and never from the Trello service that Manatee.Trello calls over the
            // web.
            string token = TrelloAuthorization.Default.UserToken ?? "";
            path = Path.Combine(FileSystem.AppDataDirectory, "trello-" + token + ".json");
            if (!File.Exists(path))
            {
                using (var stream = typeof(Store).GetTypeInfo().Assembly.GetManifestResourceStream("Manatee.Trello.members.json"))
                using (var reader = new StreamReader(stream))
                {
                    MemberData seed = JsonConvert.DeserializeObject<List<MemberData>>(reader.ReadToEnd()).FirstOrDefault(m => m.token == token);
                    if (seed == null)
                    {
                        throw new UnauthorizedAccessException("invalid token");
                    }
                    Save(seed);
                }
            }
        }

        public MemberData Load() => JsonConvert.DeserializeObject<MemberData>(File.ReadAllText(path));

        public void Save(MemberData data) => File.WriteAllText(path, JsonConvert.SerializeObject(data, Formatting.Indented));

        /// <summary>Loads, changes and saves the member's data in one step.</summary>
        public void Change(Action<MemberData> change)
        {
            var data = Load();
            change(data);
            Save(data);
        }
    }

    public class TrelloFactory
    {
        public Task<IMe> Me()
        {
            var store = new Store();
            return Task.FromResult<IMe>(new Me(store, store.Load()));
        }

        public IList List(string id) => new List(new Store(), id);
    }

    class Me : IMe
    {
        public Me(Store store, MemberData data)
        {
            UserName = data.userName;
            Boards = data.boards.Select(b => new Board(store, b.id, b.name)).ToList();
        }

        public string UserName { get; }
        public IEnumerable<IBoard> Boards { get; }
    }

    class Board : IBoard, IListCollection
    {
        readonly Store store;
        List<IList> lists = new List<IList>();

        public Board(Store store, string id, string name)
        {
            this.store = store;
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public IListCollection Lists => this;

        public Task Refresh(bool force = false, CancellationToken ct = default)
        {
            lists = store.Load().boards.First(b => b.id == Id).lists.Select(l => (IList)new List(store, l.id)).ToList();
            return Task.CompletedTask;
        }

        public IEnumerator<IList> GetEnumerator() => lists.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    class List : IList, ICardCollection
    {
        readonly Store store;

        public List(Store store, string id)
        {
            this.store = store;
            Id = id;
        }

        ListData Find(MemberData data) => data.boards.SelectMany(b => b.lists).First(l => l.id == Id);

        public string Id { get; }
        public string Name => Find(store.Load()).name;
        public ICardCollection Cards => this;

        public Task<ICard> Add(string name)
        {
            string id = Guid.NewGuid().ToString("N");
            store.Change(data => Find(data).cards.Add(new CardData { id = id, name = name }));
            return Task.FromResult<ICard>(new Card(store, id));
        }
    }

    class Card : ICard
    {
        readonly Store store;
        readonly string id;

        public Card(Store store, string id)
        {
            this.store = store;
            this.id = id;
        }

        CardData Find(MemberData data) => data.boards.SelectMany(b => b.lists).SelectMany(l => l.cards).First(c => c.id == id);

        public DateTime? DueDate
        {
            get => Find(store.Load()).due;
            // Each set saves the file at once, whereas Manatee.Trello queues changes and sends
            // them to the service after a short delay.
            set => store.Change(data => Find(data).due = value);
        }

        public string Description
        {
            get => Find(store.Load()).desc;
            set => store.Change(data => Find(data).desc = value);
        }

        /// <summary>
        /// This does nothing here; in Manatee.Trello, Refresh downloads the card's current data
        /// from the service.
        /// </summary>
        public Task Refresh() => Task.CompletedTask;
    }
}
