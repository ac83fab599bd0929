/*
 * Runs the friends mail screen. It switches between the message list, a compose form and a read
 * view, requests pages and single messages from the friends manager, and redraws when answers
 * arrive on the message bus. A list request is answered by a FriendMessagesChangedMessage. That
 * answer is painted only if its box matches the ticked tab. Ticking a list entry requests the full
 * message, and the FriendMessageReceivedMessage reply opens the read view. Sending and deleting go
 * through the manager, and their result messages reload the current box.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendMessages : ViewModelBehavior
	{
		/// <summary>
		/// Page size used both as the request count and to turn offsets into page numbers.
		/// </summary>
		private const int MESSAGES_PER_PAGE = 2;

		public GameObject Overview;
		public GameObject WriteMessage;
		public GameObject ReadMessage;

		public Text SubTitle;

		public ToggleGroupExpanded MailListGroup;

		public Toggle InboxTab;
		public Toggle OutboxTab;
		public Image FriendsBackground;

		public FriendsMassMail MassMailSelection;
		public Button DeleteMessagesButton;

		public PagedListConfig MailList;

		/// <summary>
		/// Binds message data to pooled FriendMessageViewModel rows through the update, reset and
		/// add callbacks set in OnAwake.
		/// </summary>
		private PagedListProvider<IFriendMessage,FriendMessageViewModel> _pageContentProvider;

		/// <summary>
		/// True only after SetRecipients filled the compose form with several friends. Any SetState
		/// call resets it, so SetRecipients has to follow the switch to the write state.
		/// </summary>
		private bool _isMultiMessage = false;

		public InputField WriteRecipient;
		public InputField WriteSubject;
		public InputField WriteContent;

		public Text ReadRecipient;
		public Text ReadSubject;
		public Text ReadContent;
		public Text ReadDate;

		private enum State
		{
			Overview,
			WriteMessage,
			ReadOwnMessage,
			ReadFriendMessage,
		}

		private FriendMessageViewModel _selectedMessageVm;

		private IFriendsManager _manager;

		private IUserManager _userManager;

		/// <summary>
		/// Holds the one-based page number computed in RefreshMessages from the last answer's
		/// offset, not a zero-based index.
		/// </summary>
		private int _currentMessagesPage;
		private ILocalization _loca;
	    private IFriendMessage _selectedMessage;
	    private MessageBoxType _currentBox = MessageBoxType.Inbox;
		/// <summary>
		/// Friend ids collected by SetRecipients, sent instead of the recipient text when
		/// _isMultiMessage is set.
		/// </summary>
		private int[] _recipients;

		public override void OnAwake()
		{ 
			base.OnAwake();

			// The null check keeps a second OnAwake from replacing the provider and its callbacks.
			if(_pageContentProvider == null)
			{
				_pageContentProvider = new PagedListProvider<IFriendMessage,FriendMessageViewModel>(MailList) 
				{
					UpdateDelegate	= UpdateFriendMessage,
					ResetDelegate	= ResetFriendMessage,
					AddDelegate		= AddFriendMessage
				};
			}

			SetDeleteLabelText();
		}

		/// <summary>
		/// A row ticked on that was not yet selected requests the full message; the read view opens
		/// later in OnMessageReceived. SetState unticks the previously selected row's toggle, and
		/// the listener from AddFriendMessage routes that back here to clear Selected.
		/// </summary>
		public void OnMailListToggled(Toggle t, FriendMessageViewModel vm)
		{
			if(t.isOn && vm != null && vm.Selected == false)
			{
				SelectMessage(vm.FriendMessage);

				vm.Selected = true;

				_selectedMessageVm = vm;
			}
			else 
			{
				vm.Selected = false;
			}
		}

		private void SetDeleteLabelText()
		{
			Text labelText = DeleteMessagesButton.GetComponentInChildren<Text>();

			if(labelText != null)
			{
				labelText.text = Services.Loca.Get("friends_messages_list_button_delete_selected", "count", "0");
			}
		}

		protected override void Init()
		{ 
			base.Init();

			// Each subscription is registered for cleanup so the handlers are released together
			// with this view.
			AddSubscribtionForCleanup(_bus.Subscribe<FriendMessageReceivedMessage>(OnMessageReceived));
			AddSubscribtionForCleanup(_bus.Subscribe<FriendMessagesChangedMessage>(OnMessagesChanged));
			AddSubscribtionForCleanup(_bus.Subscribe<FriendMessageCreatedMessage>(OnMessageCreated));
			AddSubscribtionForCleanup(_bus.Subscribe<FriendMessageDeletedMessage>(OnMessageDeleted));

			// Stays disabled until CountCheckedMessages finds at least one ticked delete box.
			DeleteMessagesButton.interactable = false;

			_currentMessagesPage = 0;

			// Entering the overview also requests the first inbox page.
			SetState(State.Overview);
		}

	    /// <summary>
	    /// Init's SetState call uses _manager and _loca, so these services have to be resolved
	    /// before Init runs.
	    /// </summary>
	    protected override void registerServices()
	    {
	        base.registerServices();
            _manager = _serviceLocator.GetService<IFriendsManager>();
            _userManager = _serviceLocator.GetService<IUserManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

		private void UpdateInboxMessages(IEnumerable<IFriendMessage> messages, int offset, int total)
		{
            // Inbox and outbox answers share one list, so an answer for the tab that is not shown
            // is dropped.
            if (InboxTab.isOn)
		        RefreshMessages(messages, offset, total);
		}

		private void UpdateOutboxMessages(IEnumerable<IFriendMessage> messages, int offset, int total)
		{
            if (OutboxTab.isOn)
			    RefreshMessages(messages, offset, total);
		}

		public void TabClicked(Toggle t)
		{
            MessageBoxType type = MessageBoxType.Inbox;
			if(t == OutboxTab)
			{
                type = MessageBoxType.Outbox;
			}

            ShowBox(type);
		}

        /// <summary>
        /// Records the box first, because SetState reads _currentBox to pick the subtitle, and then
        /// asks for that box's first page.
        /// </summary>
        private void ShowBox(MessageBoxType type)
        {
            _currentBox = type;
            SetState(State.Overview);
            if (type == MessageBoxType.Inbox)
			{
				_manager.GetOffsettedInboxMessages(MESSAGES_PER_PAGE, 0);
			}
			else
			{
				_manager.GetOutboxMessages(MESSAGES_PER_PAGE, 0);
			}
        }

		/// <summary>
		/// _currentMessagesPage is one-based, so adding zero already gives the zero-based index of
		/// the next page. For example, after an answer at offset 4 the page is 3, and this requests
		/// offset 6.
		/// </summary>
		public void OnNextPage()
		{
			OnPager(0);
		}

		public void OnPreviousPage()
		{
			// From page 3 this gives index 1 and requests offset 2, the second page.
			OnPager(-MESSAGES_PER_PAGE);
		}

		private void OnPager(int pageOffset = 0)
		{
			int currentPage = _currentMessagesPage + pageOffset;

			if(InboxTab.isOn)
			{
				// Turns the zero-based page index into an item offset for the manager.
				_manager.GetOffsettedInboxMessages(MESSAGES_PER_PAGE, MESSAGES_PER_PAGE * currentPage);
			}
			else if(OutboxTab.isOn)
			{
				_manager.GetOutboxMessages(MESSAGES_PER_PAGE, MESSAGES_PER_PAGE * currentPage);
			}
		}

		private void OnPageChanged()
		{

		}
		
		private void SelectMessage(IFriendMessage message)
		{
			_manager.GetMessage(message.Id);
		}

		/// <summary>
		/// Copies the selected message into the read view's text fields; does nothing while nothing
		/// is selected.
		/// </summary>
		private void RefreshDetails()
		{
			if(_selectedMessage == null)
			{
				return;
			}

			ReadSubject.text 		= _selectedMessage.Title;
			ReadDate.text			= DateUtils.MessageDateString(_selectedMessage.Created);
			ReadContent.text 		= _selectedMessage.Data;
			ReadRecipient.text 		= _selectedMessage.Correspondent;
		}

		public void OnAnswerMessageClicked()
		{
			if(_selectedMessage != null)
			{
				string receiver = _selectedMessage.Correspondent;
				// SetState blanks the compose fields, so the reply recipient and subject are
				// filled in after it.
				SetState(State.WriteMessage);
				WriteRecipient.text = receiver;
				WriteSubject.text = Loca.Get("friend_message_subject") + " " + _selectedMessage.Title;
			}
		}

		public void OnDeleteMessageClicked()
		{
			if(_selectedMessage != null)
			{
				// Looks up DeleteMessage by name on the manager's runtime type and invokes it with
				// the message id; the deletion answer arrives as FriendMessageDeletedMessage.
				_manager.GetType().GetMethod("DeleteMessage").Invoke(_manager, new object[] { _selectedMessage.Id });
			}
		}

		public void OnDeleteMessagesClicked()
		{
			// Scans the rows currently under the list, so only ticked entries on the shown page
			// are collected.
			FriendMessageViewModel[] Entries = MailList.GetComponentsInChildren<FriendMessageViewModel>();
			List<int> ids = new List<int>();
			foreach(var entry in Entries)
			{
				if(entry.DeleteBox.isOn)
				{
					ids.Add(entry.FriendMessage.Id);
					// Unticking fires each row's delete-box listener, which recounts and disables
					// the delete button again.
					entry.DeleteBox.isOn = false;
				}
			}
			if(ids.Count > 0)
			{
				// One batch call with all collected ids, made only when at least one row was
				// ticked.
				_manager.GetType().GetMethod("DeleteMessages").Invoke(_manager, new object[] { ids.ToArray() });
			}
			Text labelText = DeleteMessagesButton.GetComponentInChildren<Text>();
			if(labelText != null)
			{
				labelText.text = Loca.Get("friends_messages_list_button_delete_selected", "count", "0");
			}
		}

		public void OnWriteMessageClicked()
		{
			SetState(State.WriteMessage);
		}

		public void OnCloseWriteClicked()
		{
			SetState(State.Overview);
		}

		public void OnCloseReadClicked()
		{
			SetState(State.Overview);
		}

		public void OnSendMessageClicked()
		{
			if(_isMultiMessage == true)
			{
				// Group messages check only subject and content; the recipients come from
				// _recipients, not from the text field.
				if( WriteSubject == null 
					|| WriteSubject.text.Length == 0
					|| WriteSubject.placeholder.enabled == true)
				{
					ShowPopup(_loca.GetString("friends_view_model_empty_subject"), null, "error");
					return;
				}
				else if(WriteContent == null
					|| WriteContent.text.Length == 0
                    || WriteContent.placeholder.enabled == true)
				{
					ShowPopup(_loca.GetString("friends_view_model_empty_content"), null, "error");
					return;
				}
				else
				{
					// The parameter type array picks the SendMessage overload that takes an int
					// array of recipient ids.
					_manager.GetType().GetMethod("SendMessage", new Type[]{ typeof(int[]), typeof(string), typeof(string) }).Invoke(_manager, new object[]{ _recipients, WriteSubject.text, WriteContent.text });
					// The result is reported later through FriendMessageCreatedMessage.
					return;
				}
			}

			if( WriteRecipient == null
				|| WriteRecipient.text.Length == 0
                || WriteRecipient.placeholder.enabled == true)
			{
				ShowPopup(_loca.GetString("friends_view_model_empty_recipient"), null, "error");
				return;
			}

			if( WriteSubject == null 
				|| WriteSubject.text.Length == 0
				|| WriteSubject.placeholder.enabled == true)
			{
				ShowPopup(_loca.GetString("friends_view_model_empty_subject"), null, "error");
				return;
			}
			
			if( WriteContent == null
				|| WriteContent.text.Length == 0
                || WriteContent.placeholder.enabled == true)
			{
				ShowPopup(_loca.GetString("friends_view_model_empty_content"), null, "error");
				return;
			}

			// Here the string overload is chosen, taking the recipient name typed in the field.
			_manager.GetType().GetMethod("SendMessage", new Type[]{ typeof(string), typeof(string), typeof(string) }).Invoke(_manager, new object[]{ WriteRecipient.text, WriteSubject.text, WriteContent.text });
		}

		public void WriteMessageToFriend(string name)
		{
			OnWriteMessageClicked();
			// Set after the state switch, which would otherwise blank the field again.
			WriteRecipient.text = name;
		}

		public void SetRecipients(List<IFriend> list)
		{
			List<int> recipientIds = new List<int>();
			
			if(list.Count > 0)
			{
				string names = string.Empty;
				
				foreach(IFriend friend in list)
				{
					if(friend != null)
					{
						names += friend.Name + ", ";
						recipientIds.Add(friend.Id);
					}
				}
				// Drops the trailing separator added after the last name.
				names = names.Substring(0,names.Length - 2); //remove last ", "
				WriteRecipient.text = names;
				_isMultiMessage = true;
				// The field shows the joined names but is disabled, so group recipients cannot be
				// edited by hand.
				WriteRecipient.enabled = false;
			}
			
			_recipients = recipientIds.ToArray();
		}

        /// <summary>
        /// Every switch resets the compose form, group mode and the selected row before showing the
        /// panel for the new state.
        /// </summary>
        private void SetState(State state)
        {
            _isMultiMessage = false;

            WriteRecipient.enabled = true;
            MassMailSelection.gameObject.SetActive(false);
            WriteRecipient.text = string.Empty;
            WriteContent.text = string.Empty;
            WriteSubject.text = string.Empty;

            if (_selectedMessageVm != null)
            {
                // Unticking raises the row's listener and so clears its Selected flag through
                // OnMailListToggled.
                _selectedMessageVm.Selection.isOn = false;
            }

            switch (state)
            {
                case State.Overview:
                    Overview.gameObject.SetActive(true);
                    WriteMessage.gameObject.SetActive(false);
                    ReadMessage.gameObject.SetActive(false);
                    // Refills the list on every return to the overview; the answer is shown only
                    // if the inbox tab is ticked.
                    _manager.GetOffsettedInboxMessages(MESSAGES_PER_PAGE, 0);

                    if (_currentBox == MessageBoxType.Inbox)
                    {
                        SubTitle.text = _loca.GetString("friends_message_read_inbox_title");
                    }
                    else
                    {
                        SubTitle.text = _loca.GetString("friends_message_read_outbox_title");
                    }
                    break;
                case State.WriteMessage:
                    Overview.gameObject.SetActive(false);
                    WriteMessage.gameObject.SetActive(true);
                    ReadMessage.gameObject.SetActive(false);
                    SubTitle.text = _loca.GetString("friends_message_write_head");
                    break;
                case State.ReadOwnMessage:
                // Own and friend messages share one read panel, and both follow the current box
                // for the subtitle.
                case State.ReadFriendMessage:
                    Overview.gameObject.SetActive(false);
                    WriteMessage.gameObject.SetActive(false);
                    ReadMessage.gameObject.SetActive(true);
                    // Cleared so old text is not shown before OnMessageReceived calls
                    // RefreshDetails.
                    ReadContent.text = string.Empty;

                    if (_currentBox == MessageBoxType.Inbox)
                    {
                        SubTitle.text = _loca.GetString("friends_message_read_inbox_title");
                    }
                    else
                    {
                        SubTitle.text = _loca.GetString("friends_message_read_outbox_title");
                    }
                    break;
            }
        }

        private void UpdateFriendMessage(FriendMessageViewModel vm, IFriendMessage data)
		{
			vm.FriendMessage = data;
		}

		private void ResetFriendMessage(FriendMessageViewModel vm)
		{
			vm.FriendMessage = null;
		}

		private void AddFriendMessage(FriendMessageViewModel vm, int index)
		{
			// Rows are reused, so old listeners are removed first; otherwise each reuse would add
			// another handler.
			vm.DeleteBox.onValueChanged.RemoveAllListeners();
			vm.DeleteBox.onValueChanged.AddListener(value => {
				CountCheckedMessages();
			});

			vm.Selection.onValueChanged.RemoveAllListeners();
            vm.Selection.onValueChanged.AddListener(value => {
                OnMailListToggled(vm.Selection, vm);
            });
		}

		private void RefreshMessages(IEnumerable<IFriendMessage> messages, int offset, int total)
		{
			// The offset is divided as integers before Floor, so Floor changes nothing. For
			// example, offset 4 gives 4 / 2 = 2, plus 1 makes page 3.
			_currentMessagesPage = (int)Math.Floor((double)(offset / MESSAGES_PER_PAGE)) + 1;

			// For example, total 5 gives floor(4 / 2.0) + 1 = 3 pages. Total 0 gives floor(-0.5) =
			// -1, clamped to 0, so 1 page.
			int lastPage = (int)Math.Max(0,Math.Floor((total - 1) / (double)MESSAGES_PER_PAGE)) + 1;

			_pageContentProvider.UpdateData(messages, false);

			MailList.UpdatePager(_currentMessagesPage, lastPage);

			// The background is shown only when the box has no messages at all.
			FriendsBackground.gameObject.SetActive(total < 1);
		}

		/// <summary>
		/// Counts ticked delete boxes among the current rows. It enables the delete button for one
		/// or more and writes the count into its label.
		/// </summary>
		public void CountCheckedMessages()
		{
			FriendMessageViewModel[] Entries = MailList.GetComponentsInChildren<FriendMessageViewModel>();
			int Count = 0;
			foreach(var entry in Entries)
			{
				if(entry.DeleteBox.isOn)
				{
					Count++;
				}
			}
			DeleteMessagesButton.interactable = (Count > 0);
			Text labelText = DeleteMessagesButton.GetComponentInChildren<Text>();
			if(labelText != null)
			{
				labelText.text = Loca.Get("friends_messages_list_button_delete_selected", "count", Count.ToString());
			}
		}

        private void OnMessagesChanged(FriendMessagesChangedMessage msg)
        {
            if (msg.Type == MessageBoxType.Inbox)
            {
                UpdateInboxMessages(msg.Messages, msg.Offset, msg.Total);
            }
            else
            {
                UpdateOutboxMessages(msg.Messages, msg.Offset, msg.Total);
            }
        }

        private void OnMessageCreated(FriendMessageCreatedMessage msg)
        {
            string title = null;
            string message = null;
            string rewardType = "error";

            switch (msg.Result)
            {
                // A sent message moves both tabs to the outbox and loads its first page, so the
                // new message can be seen.
                case CreateMessageResult.SUCCESS:
                    message = _loca.GetString("friends_view_model_message_sended");
                    title = _loca.GetString("friends_view_model_success");
                    rewardType = "icon_checkmark";
                    OutboxTab.isOn = true;
                    InboxTab.isOn = false;
                    ShowBox(MessageBoxType.Outbox);
                    break;
                case CreateMessageResult.ERROR_UNKNOWN_RECIPIENT:
                    message = _loca.GetString("friends_view_model_recipient_unknown");
                    break;
                case CreateMessageResult.ERROR_DEACTIVATED:
                    message = _loca.GetString("friends_view_model_message_not_sended");
                    break;
                case CreateMessageResult.ERROR_CONNECTION_FAULT:
                    message = _loca.GetString("friends_view_model_message_guild_disabled");
                    break;
                case CreateMessageResult.ERROR_SPAM:
                    message = _loca.GetString("friends_view_model_message_spam");
                    break;
                case CreateMessageResult.ERROR_DOUBLE:
                    message = _loca.GetString("friends_view_model_message_double");
                    break;
                case CreateMessageResult.ERROR_IGNORE:
                    message = _loca.GetString("friends_view_model_message_ignore");
                    break;
                case CreateMessageResult.ERROR_BLOCKED:
                    message = _loca.GetString("friends_view_model_message_blocked");
                    break;
                default:
                    message = _loca.GetString("friends_view_model_message_not_sended");
                    break;
            }

            // The third argument is "error" in every case except success, which uses the checkmark
            // value.
            ShowPopup(message, title, rewardType);
        }

        private void OnMessageDeleted(FriendMessageDeletedMessage msg)
        {
            // Reloads the first page of the box whose tab is ticked, so the deleted message leaves
            // the list.
            if (InboxTab.isOn)
            {
                ShowBox(MessageBoxType.Inbox);
            }
            else
            {
                ShowBox(MessageBoxType.Outbox);
            }
        }

        private void OnMessageReceived(FriendMessageReceivedMessage msg)
        {
            // A message whose sender equals the logged-in username opens in the own-message state.
            string username = _userManager.User.Username;

            if (msg.Message.Sender.Equals(username))
            {
                SetState(State.ReadOwnMessage);
            }
            else
            {
                SetState(State.ReadFriendMessage);
            }
            // Stored after SetState, because SetState blanks ReadContent and RefreshDetails then
            // fills it.
            _selectedMessage = msg.Message;
            RefreshDetails();
        }
	}
}
