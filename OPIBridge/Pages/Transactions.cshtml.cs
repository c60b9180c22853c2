/*
 * Lists transactions using filter and sort choices posted back from the page. Both handlers fetch
 * a page of transactions through GetTransactions, which maps each record to a view model and fills
 * in its EFT client and workstation names by separate lookups; the handlers then rebuild the
 * dropdown lists. The workstation list is built only on post and only for a chosen client, and a
 * chosen workstation is kept only if it appears in that list. Repository tasks are waited on
 * synchronously through Result.
 */
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc.Rendering;

using OPIBridge.Data.Interface;
using OPIBridge.Util;
using OPIBridge.Model;

namespace OPIBridge.Pages
{
    public class TransactionsModel : PageModel
    {
        private readonly ITxnRepository txnRepository;
        private readonly IEFTClientRepository eFTClientRepository;
        private readonly IPointOfSaleRepository pointOfSaleRepository;
        private readonly IMapHelper mapHelper;
        public AlertMessageVM AlertMessage { get; set; }
        public bool ShowMessage { get => AlertMessage != null; }
        [BindProperty]
        public List<TransactionVM> Transactions { get; set; }
        /// <summary>
        /// On post this doubles as the page size; on GET it is set to the number of transactions
        /// actually loaded.
        /// </summary>
        [Range(1, 9999, ErrorMessage = "Please enter a value between 1-9999")]
        [BindProperty]
        public int TransactionsCount { get; set; }
        [BindProperty]
        public int sortByEFTClientId { get; set; }
        public SelectList ValueEFTClients { get; set; }
        [BindProperty]
        public int sortByWorkStationId { get; set; }
        public SelectList ValueWorkstations { get; set; }
        [BindProperty]
        public int sortByStateId { get; set; }
        public SelectList ValueStates { get; set; }
        [BindProperty]

        public string sortByTypeId { get; set; }
        public SelectList ValueTypes { get; set; }

        [BindProperty]
        public bool sortByOpiNo { get; set; }

        [BindProperty]
        public bool sortByAmount { get; set; }

        [BindProperty]
        public bool sortByOtherAmount { get; set; }

        [BindProperty]
        public string FilterBySequenceNo { get; set; }

        public TransactionsModel(ITxnRepository txnRepository, IEFTClientRepository eFTClientRepository, IPointOfSaleRepository pointOfSaleRepository, IMapHelper mapHelper)
        {
            this.txnRepository = txnRepository;
            this.eFTClientRepository = eFTClientRepository;
            this.pointOfSaleRepository = pointOfSaleRepository;
            this.mapHelper = mapHelper;
        }

        public void OnGet()
        {
            // -1 is the state value used when no state is chosen; a posted 0 also becomes -1 in
            // OnPostAsync.
            sortByStateId = -1;
            // GetTransactions returns null after setting AlertMessage when loading fails, which
            // leaves Transactions null and the count 0.
            Transactions = GetTransactions()?.Result;
            TransactionsCount = Transactions?.Count() ?? 0;
            SetEFTClients();
            SetTypes();
            SetStates();
        }

        public void OnPostAsync()
        {
            if (sortByEFTClientId > 0)
            {
                SetWorkstations();
            }
            // State options carry their key plus one (see SetStates), so this restores the key:
            // choosing "Complete", key 2, posts 3, which becomes 2.
            sortByStateId -= 1;
            // Keeps the chosen workstation only if it is among the options loaded for the chosen
            // client. With no client chosen the list is never loaded, so the workstation resets to
            // 0.
            if (ValueWorkstations != null && ValueWorkstations.Any(w => w.Value == sortByWorkStationId.ToString()))
            {
                sortByWorkStationId = sortByWorkStationId;
            }
            else
            {
                sortByWorkStationId = 0;
            }

            // A count of 0 or less falls back to the default page size of 20 in GetTransactions.
            if (TransactionsCount > 0)
            {
                Transactions = GetTransactions(TransactionsCount)?.Result;
            }
            else
            {
                Transactions = GetTransactions()?.Result;
            }
            SetEFTClients();
            SetTypes();
            SetStates();
        }

        private async Task<List<TransactionVM>> GetTransactions(int pageSize = 20)
        {
            var Txn = new List<TransactionVM>();
            try
            {
                // Every filter and sort property is passed to the repository. Null results from
                // the mapper are dropped on the next line, as are view models without a source
                // transaction.
                Txn = (await txnRepository.GetTransactionsAsync(pageSize, sortByEFTClientId, sortByWorkStationId, sortByStateId, sortByTypeId, sortByOpiNo, sortByAmount, sortByOtherAmount, FilterBySequenceNo)).ToList().ConvertAll(m => mapHelper.TransactionToViewModel(m));
                Txn.RemoveAll(item => item == null || item.Transaction == null);
            }
            catch (System.Exception ex)
            {
                AlertMessage = new AlertMessageVM { Type = AlertMessageType.Danger, Message = "Failed to load transactions: " + ex.Message };
                return null;
            }

            foreach (TransactionVM txn in Txn)
            {
                var client = new EFTClient();
                try
                {
                    // Each transaction costs one client lookup and one workstation lookup. A
                    // missing record shows "No Client", a null name shows an empty string, and a
                    // lookup that throws shows the id it failed on, e.g. "No Client with id 7".
                    client = eFTClientRepository.GetEFTClientAsync(txn.Transaction.EFTClientId)?.Result;
                    txn.EFTClientName = client == null ? "No Client" : client.Name ?? "";
                    txn.EFTClientAddress = client == null ? "No Client" : string.Format("{0}:{1}", client.Address, client.Port);
                }
                catch (System.Exception)
                {
                    txn.EFTClientName = string.Format("No Client with id {0}", txn.Transaction.EFTClientId);
                    txn.EFTClientAddress = string.Format("No Client with id {0}", txn.Transaction.EFTClientId);
                }

                try
                {
                    var pos = pointOfSaleRepository.GetPointOfSaleAsync(txn.Transaction.PointOfSaleId)?.Result;
                    txn.PointOfSaleName = pos == null ? "No Workstation" : pos.Name ?? "";
                }
                catch (System.Exception)
                {
                    txn.PointOfSaleName = string.Format("No Workstation with id {0}", txn.Transaction.PointOfSaleId);
                }
            }
            return Txn;
        }

        private void SetEFTClients()
        {
            var eftClientList = new List<EFTClient>();
            // Loads clients only when no list exists yet; if the repository returns null or no
            // rows, ValueEFTClients is left as it was.
            if (ValueEFTClients == null || ValueEFTClients.Count() == 0)
            { 
                eftClientList = eFTClientRepository.GetEFTClientsAsync()?.Result?.ToList();
            }
            if (eftClientList != null && eftClientList.Count() > 0)
            {
                ValueEFTClients = new SelectList(eftClientList, "Id", "Name");
            }
        }

        private void SetWorkstations()
        {
            var pointOfSaleList = new List<PointOfSale>();
            if (ValueWorkstations == null || ValueWorkstations.Count() == 0)
            {
                // Workstations are restricted to those of sortByEFTClientId, which the caller
                // checks is positive.
                pointOfSaleList = pointOfSaleRepository.GetPointOfSalesByEFTClientAsync(sortByEFTClientId)?.Result?.ToList();
            }
            if (pointOfSaleList != null && pointOfSaleList.Count() > 0)
            {
                ValueWorkstations = new SelectList(pointOfSaleList, "Id", "Name");
            }
        }

        private void SetTypes()
        {
            var types = MapHelper.OPITxnValues;
            if (ValueTypes == null || ValueTypes.Count() == 0)
            {
                var typeList = new List<SelectListItem>();
                foreach (var type in types)
                {
                    // Option text is the description and the value is the two-digit code, e.g.
                    // value "03" with text "Refund", matching the codes MapHelper resolves.
                    var slItem = new SelectListItem { Text = type.Value, Value = type.Key };
                    typeList.Add(slItem);
                }
                ValueTypes = new SelectList(typeList, "Value", "Text");
            }
        }

        private void SetStates()
        {
            if (ValueStates != null && ValueStates.Count() > 0) return;
            var states = MapHelper.OPIStateValues;
            var stateList = new List<SelectListItem>();
            foreach (var state in states)
            {
                // Values are shifted up by one so state 0 is posted as 1; OnPostAsync subtracts
                // the one again.
                var slItem = new SelectListItem { Text = state.Value, Value = (state.Key + 1).ToString() };
                stateList.Add(slItem);
            }
            ValueStates = new SelectList(stateList, "Value", "Text");
        }
    }
}
