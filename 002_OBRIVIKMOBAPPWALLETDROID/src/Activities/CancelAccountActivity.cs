using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Cancel the account: the reasons poll (each reason a checkbox, any number ticked) and
    /// Continue, which sends the code that confirms the cancellation.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CancelAccountActivity : BaseActivity<CancelAccountViewModel>, ICancelAccountView
    {
        #region Fields

        private LinearLayout reasonsLy;
        private IEnumerable<QuestionDto> reasonsList;
        #endregion

        #region Properties

        /// <summary>
        /// Each set replaces the rows; a row shows its question's current selection.
        /// </summary>
        public IEnumerable<QuestionDto> ReasonsList
        {
            get => reasonsList;
            set
            {
                reasonsList = value;
                reasonsLy.RemoveAllViews();
                value?.ToList().ForEach(question => reasonsLy.AddView(GetReasonItem(question)));
            }
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_cancel_account, StringsService.CancelAccountReasonsTitle, Resource.Drawable.ic_back);

            reasonsLy = FindViewById<LinearLayout>(Resource.Id.reasonsLy);
            FindViewById<ObrivikButton>(Resource.Id.continueButton).OnClickCommand = ViewModel.ContinueCommand;
        }

        /// <summary>
        /// A checkbox and the question; a tap on either flips the checkbox and tells the view
        /// model, which flips the question's selection.
        /// </summary>
        private View GetReasonItem(QuestionDto question)
        {
            var itemLayout = new LinearLayout(this);
            itemLayout.SetLayoutParams(-1, 56.DpsToPixels(this));
            itemLayout.SetGravity(GravityFlags.CenterVertical);

            var checkBox = new ObrivikCheckBox(this) { Checked = question.IsSelected };
            checkBox.SetLinearLayoutParameters(24.DpsToPixels());
            checkBox.CheckedChanged += (s, e) =>
            {
                checkBox.Invert();
                ViewModel.PollOptionCheckedCommand.Execute(question.Identifier);
            };

            var questionLabel = new TextView(this);
            questionLabel.SetLinearLayoutParameters(0, LinearLayout.LayoutParams.WrapContent, 1);
            questionLabel.Text = question.Question;
            questionLabel.SetTextColor(ColorsService.Black.ToColor());
            questionLabel.SetFont(Resource.Font.montserrat_regular, 16);
            questionLabel.SetPadding(16, 0, 0, 0, this);
            questionLabel.Click += (s, e) => checkBox.PerformClick();

            itemLayout.AddSeparator(20, this);
            itemLayout.AddView(checkBox);
            itemLayout.AddView(questionLabel);
            itemLayout.AddSeparator(20, this);

            return itemLayout;
        }
        #endregion
    }
}
