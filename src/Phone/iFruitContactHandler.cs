/*
 * Puts a bodyguard contact on the iFruit phone. When the player calls it, an existing bodyguard is
 * recalled to them, or a new one is spawned if none exists. Initialize must run first to create
 * the phone object, and RegisterContact can be called again later to replace the contact with the
 * current saved name and model. Update has to be called regularly so the phone gets processed.
 * Dispose takes the contact off again.
 */
using GTA;
using GTA.UI;
using iFruitAddon2;
using BodyguardMod.Apartments;
using BodyguardMod.Core;
using BodyguardMod.Data;

namespace BodyguardMod.Phone
{
    public class iFruitContactHandler
    {
        /// <summary>
        /// Null until Initialize runs, and RegisterContact does nothing while it is null.
        /// </summary>
        private CustomiFruit _iFruit;
        private iFruitContact _contact;
        private readonly BodyguardController _controller;
        private readonly SaveDataRoot _saveRoot;
        private readonly ApartmentManager _apartmentManager;

        public iFruitContactHandler(
            BodyguardController controller,
            SaveDataRoot saveRoot,
            ApartmentManager apartmentManager)
        {
            _controller = controller;
            _saveRoot = saveRoot;
            _apartmentManager = apartmentManager;
        }

        public void Initialize()
        {
            _iFruit = new CustomiFruit();
            RegisterContact();
        }

        /// <summary>
        /// Removes any existing bodyguard contact and registers a new one
        /// using the current iFruit API (contact list + Answered event).
        /// </summary>
        public void RegisterContact()
        {
            if (_iFruit == null)
            {
                return;
            }

            // Removing first keeps at most one contact from this handler on the phone. It also
            // unhooks the old handler, so a repeated call leaves no second entry that answers.
            RemoveContact();

            // An empty or null saved name falls back to the generic label.
            string name = string.IsNullOrEmpty(_saveRoot.Data.BodyguardName)
                ? "Bodyguard"
                : _saveRoot.Data.BodyguardName;

            _contact = new iFruitContact(name);
            _contact.Active = true;

            // A model hash of 0, or any hash not in the list below, gets the Trevor icon.
            _contact.Icon = IsFemaleModel(_saveRoot.Data.BodyguardModelHash) ? ContactIcon.Ashley : ContactIcon.Trevor;
            _contact.Answered += OnContactAnswered;

            _iFruit.Contacts.Add(_contact);
        }

        private bool IsFemaleModel(uint modelHash)
        {
            if (modelHash == 0) return false;
            // Known female ped hashes in GTA V
            switch (modelHash)
            {
                case 411185872u: return true;
                case 416176080u: return true;
                case 1074457665u: return true;
                case 2129936603u: return true;
                case 2627665880u: return true;
                case 3666413874u: return true;
                case 3726105915u: return true;
            }
            return false;
        }

        private void OnContactAnswered(iFruitContact contact)
        {
            Ped player = Game.Player.Character;

            // Whether the bodyguard exists decides between recalling through the apartment manager
            // and spawning a new one at the player.
            if (_controller.Exists)
            {
                _apartmentManager.RecallBodyguard(_controller.Bodyguard, player);
                Notification.Show("~g~Bodyguard: On my way, boss.");
            }
            else
            {
                _controller.Spawn(player);
                Notification.Show("~g~Bodyguard: I'm on my way.");
            }
        }

        public void Update()
        {
            _iFruit?.Update();
        }

        /// <summary>
        /// Takes the bodyguard contact off the phone when the script ends.
        /// </summary>
        public void Dispose()
        {
            RemoveContact();
        }

        private void RemoveContact()
        {
            if (_contact != null)
            {
                _iFruit.Contacts.Remove(_contact);
                // Unsubscribing before the reference is dropped stops a removed contact from still
                // triggering spawns or recalls.
                _contact.Answered -= OnContactAnswered;
                _contact = null;
            }
        }
    }
}
