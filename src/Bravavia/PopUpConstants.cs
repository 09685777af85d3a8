/*
 * Names the input field indexes that callers pass to PopUp.GetInputField.
 */
namespace Bravavia
{
    public static class PopUpConstants
    {
        /// <summary>
        /// Indexes for PopUp.GetInputField.
        /// </summary>
        public static class InputFieldNumbers
        {
            public const int InputFieldOne = 0;
        }
    }
}
