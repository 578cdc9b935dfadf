/*
 * Indexes postal pin-code records by pin and by state name, with both dictionaries ignoring case,
 * and serves cached lists of distinct values. Callers load rows through AddPin, which creates an
 * InPinCodeState through AddPinState the first time a state name appears. Each getter locks one
 * shared object, builds its list from PinCodes on first call, and returns that same list instance
 * afterwards. Rows added after a list is built therefore do not appear in it. The four pin lists
 * are built together by SetPinCollections from the dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.NaturalLanguageProcessor
{
    public class InAddressPinCodes
    {
        public const String STATE_FILE_NAME_SUFFIX = " STATES";
        /// <summary>
        /// Keys are case-insensitive, so differently cased spellings of a state name share one
        /// entry.
        /// </summary>
        public Dictionary<String, InPinCodeState> States = new Dictionary<String, InPinCodeState>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// A pin maps to a list because several rows can share one pin. Each list keeps rows in the
        /// order AddPin received them.
        /// </summary>
        public Dictionary<String, List<InPinCode>> PinCodes = new Dictionary<String, List<InPinCode>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards only the lazy building of the cached lists. AddPin, AddPinState and the public
        /// dictionaries are not locked.
        /// </summary>
        private Object lockObject = new Object();

        /// <summary>
        /// Cached results, where null means not built yet. The four pin lists are always assigned
        /// together by SetPinCollections.
        /// </summary>
        private List<String> _pins;
        private List<String> _pins3;
        private List<String> _pins32;
        private List<String> _pins2;
        private List<String> _postOffices;
        private List<String> _divisions;
        private List<String> _regions;
        private List<String> _circles;
        private List<String> _cities;
        private List<String> _districts;
        private List<String> _states;


        /// <summary>
        /// Replaces any existing entry with the same name, compared case-insensitively. The
        /// constructor inserts the name at index 0 of data, so the caller's list is modified and
        /// becomes the state's Names.
        /// </summary>
        public InPinCodeState AddPinState(String state, List<String> data)
        {
            var inState = new InPinCodeState(state, data);
            States[state] = inState;
            return inState;
        }

        /// <summary>
        /// Each row must have at least seven entries, in the fixed order post office, division,
        /// region, circle, city, district, state. Extra entries are ignored, and a shorter row
        /// makes the list indexer throw.
        /// </summary>
        public void AddPin(String pin, List<List<String>> pinsData)
        {
            foreach (var data in pinsData)
            {
                var postOffice = data[0];
                var division = data[1];
                var region = data[2];
                var circle = data[3];
                var city = data[4];
                var district = data[5];
                var state = data[6];

                // An unknown state gets a new entry whose Names is just its own name. For example,
                // the first row naming state X creates States[X] with Names [X], and later rows
                // reuse that same object.
                var inPinCode = new InPinCode { PinCode = pin, PostOffice = postOffice, Division = division, Region = region, Circle = circle, City = city, District = district, State = States.ContainsKey(state) ? States[state] : AddPinState(state, new List<String>()) };
                List<InPinCode> fromKey;
                // A new pin starts a one-element list and a seen pin appends to its list.
                // Duplicate rows are therefore kept as separate entries.
                if (!PinCodes.TryGetValue(inPinCode.PinCode, out fromKey))
                {
                    PinCodes[inPinCode.PinCode] = new List<InPinCode> { inPinCode };
                }
                else
                {
                    fromKey.Add(inPinCode);
                }
            }
        }

        public List<String> GetPins()
        {
            lock (lockObject)
            {
                // If any one pin list is null, SetPinCollections runs and rebuilds all four.
                if (_pins == null)
                {
                    SetPinCollections();
                }

                return _pins;
            }
        }

        public List<String> GetPins3()
        {
            lock (lockObject)
            {
                if (_pins3 == null)
                {
                    SetPinCollections();
                }

                return _pins3;
            }
        }

        public List<String> GetPins32()
        {
            lock (lockObject)
            {
                if (_pins32 == null)
                {
                    SetPinCollections();
                }

                return _pins32;
            }
        }

        public List<String> GetPins2()
        {
            lock (lockObject)
            {
                if (_pins2 == null)
                {
                    SetPinCollections();
                }

                return _pins2;
            }
        }

        public List<String> GetPostOfices()
        {
            lock (lockObject)
            {
                if (_postOffices == null)
                {
                    // HashSet uses the default comparer, so values are deduplicated
                    // case-sensitively, unlike the dictionary keys. The order of the resulting
                    // list is not guaranteed. The getters for divisions, regions, circles,
                    // districts and states follow the same pattern.
                    var hashSet = new HashSet<String>();
                    foreach (var codes in PinCodes)
                    {
                        foreach (var code in codes.Value)
                        {
                            hashSet.Add(code.PostOffice);
                        }
                    }

                    _postOffices = hashSet.ToList();
                }

                return _postOffices;
            }
        }

        public List<String> GetDivisions()
        {
            lock (lockObject)
            {
                if (_divisions == null)
                {
                    var hashSet = new HashSet<String>();
                    foreach (var codes in PinCodes)
                    {
                        foreach (var code in codes.Value)
                        {
                            hashSet.Add(code.Division);
                        }
                    }

                    _divisions = hashSet.ToList();
                }

                return _divisions;
            }
        }

        public List<String> GetRegions()
        {
            lock (lockObject)
            {
                if (_regions == null)
                {
                    var hashSet = new HashSet<String>();
                    foreach (var codes in PinCodes)
                    {
                        foreach (var code in codes.Value)
                        {
                            hashSet.Add(code.Region);
                        }
                    }

                    _regions = hashSet.ToList();
                }

                return _regions;
            }
        }

        public List<String> GetCircles()
        {
            lock (lockObject)
            {
                if (_circles == null)
                {
                    var hashSet = new HashSet<String>();
                    foreach (var codes in PinCodes)
                    {
                        foreach (var code in codes.Value)
                        {
                            hashSet.Add(code.Circle);
                        }
                    }

                    _circles = hashSet.ToList();
                }

                return _circles;
            }
        }

        public List<String> GetCities()
        {
            lock (lockObject)
            {
                if (_cities == null)
                {
                    var hashSet = new HashSet<String>();
                    foreach (var codes in PinCodes)
                    {
                        foreach (var code in codes.Value)
                        {
                            // Null and single-character city names are left out. The other getters
                            // add every value, including null.
                            if (code.City != null && code.City.Length > 1)
                            {
                                hashSet.Add(code.City);
                            }
                        }
                    }

                    _cities = hashSet.ToList();
                }

                return _cities;
            }
        }

        public List<String> GetDistricts()
        {
            lock (lockObject)
            {
                if (_districts == null)
                {
                    var hashSet = new HashSet<String>();
                    foreach (var codes in PinCodes)
                    {
                        foreach (var code in codes.Value)
                        {
                            hashSet.Add(code.District);
                        }
                    }

                    _districts = hashSet.ToList();
                }

                return _districts;
            }
        }

        public List<String> GetStates()
        {
            lock (lockObject)
            {
                if (_states == null)
                {
                    var hashSet = new HashSet<String>();
                    foreach (var codes in PinCodes)
                    {
                        foreach (var code in codes.Value)
                        {
                            // Each state contributes its Name and every alias. Name is Names[0],
                            // so it is offered twice and the set keeps one copy.
                            hashSet.Add(code.State.Name);
                            foreach (var name in code.State.Names)
                            {
                                hashSet.Add(name);
                            }
                        }
                    }

                    _states = hashSet.ToList();
                }

                return _states;
            }
        }

        /// <summary>
        /// Called only from the pin getters, while they hold lockObject.
        /// </summary>
        private void SetPinCollections()
        {
            var pinLists = GetPinsCollections();
            _pins = pinLists.Item1;
            _pins3 = pinLists.Item2;
            _pins32 = pinLists.Item3;
            _pins2 = pinLists.Item4;
        }

        /// <summary>
        /// For a key 110001, the first list gets 110001, the second 110 001, the third 001 and the
        /// fourth 01. Each key needs at least four characters, or Substring throws. Only the last
        /// two lists go through sets, because many pins share trailing digits; the first two keep
        /// one entry per key.
        /// </summary>
        private Tuple<List<String>, List<String>, List<String>, List<String>> GetPinsCollections()
        {
            var pinSet32 = new HashSet<String>();
            var pinSet2 = new HashSet<String>();
            // The keys are copied, so the returned list does not change when the dictionary does.
            var fromKeyCopy = PinCodes.Keys.ToList();
            var listPins3 = new List<String>();
            foreach (var pin in fromKeyCopy)
            {
                var pins32 = pin.Substring(3);
                listPins3.Add(pin.Insert(3, " "));
                pinSet32.Add(pins32);
                pinSet2.Add(pins32.Substring(1));
            }

            return new Tuple<List<String>, List<String>, List<String>, List<String>>(fromKeyCopy, listPins3, pinSet32.ToList(), pinSet2.ToList());
        }
    }

    public class InPinCode
    {
        public String PinCode { get; set; }
        public String PostOffice { get; set; }
        public String Division { get; set; }
        public String Region { get; set; }
        public String Circle { get; set; }
        public String City { get; set; }
        public String District { get; set; }
        public InPinCodeState State { get; set; }
    }

    public class InPinCodeState
    {
        /// <summary>
        /// names must be non-null. The state name is inserted ahead of any aliases already in the
        /// list.
        /// </summary>
        public InPinCodeState(String name, List<String> names)
        {
            Names = names;
            Names.Insert(0, name);
        }

        /// <summary>
        /// Returns null for a null or empty Names list, and otherwise the first entry, which the
        /// constructor sets to the state name.
        /// </summary>
        public String Name
        {
            get
            {
                if (Names == null || Names.Count == 0)
                {
                    return null;
                }

                return Names[0];
            }
        }

        public List<String> Names { get; set; }
    }
}
