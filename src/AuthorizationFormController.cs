/*
 * Drives the login and signup forms. It reads the username and password fields, sends either the
 * raw password or its SHA-256 hash to authController depending on a toggle, and shows the callback
 * result in ErrorMessagePanel. Other code can reach the scene's form through the static Instance.
 * authController and all UI references must be assigned in the Inspector before OnLogin or
 * OnSignup runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class AuthorizationFormController : MonoBehaviour
{
    #region Начальная инициализация

    private static AuthorizationFormController _instance;

    public AuthorizationController authController;

    /// <summary>
    /// Finds the controller in the scene on first access and caches it. While none exists, each
    /// access searches again and returns null.
    /// </summary>
    public static AuthorizationFormController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AuthorizationFormController>();
            }

            return _instance;
        }
    }

    public GameObject LoginPanel;
    public GameObject SignupPanel;
    public GameObject ErrorMessagePanel;
    [SerializeField] private GameObject unableConnectToServerPanel;

    public Text ErrorMessageText;

    public InputField LoginUsernameInput;
    public InputField LoginPasswordInput;
    [SerializeField] private Toggle togglePasswordUnencrypted;

    public InputField SignupUsernameInput;
    public InputField SignupPasswordInput;
    #endregion 

    /// <summary>
    /// Метод вызывающий попытку на вход
    /// </summary>
    public void OnLogin()
    {
        // When the toggle is on, the raw text is sent; otherwise Utils.Sha256 of it is sent, so
        // the same password yields different values depending on the toggle.
        var loginPasswordEncrypted = togglePasswordUnencrypted.isOn ? LoginPasswordInput.text : Utils.Sha256(LoginPasswordInput.text);
        authController.Login(LoginUsernameInput.text, loginPasswordEncrypted, (loginResult) =>
        {
            // Codes 3 and 4 share the wrong-credentials message, and 200 gets the other-device
            // message. Any other code clears the text, but the panel is still shown.
            switch (loginResult)
            {
                case 3:
                case 4:
                    ErrorMessageText.text = "Неправильно указаны имя пользователя и/или пароль.";
                    break;
                case 200:
                    ErrorMessageText.text = "В данный аккаунт был произведен вход с другого устройства! Вход в запись невозможен, пароль для нее был сброшен.";
                    break;
                default:
                    ErrorMessageText.text = "";
                    break;
            }

            ErrorMessagePanel.SetActive(true);
        });
    }

    /// <summary>
    /// Метод вызывающий попытку на регистрацию
    /// </summary>
    public void OnSignup()
    {
        var signupPasswordEncrypted = togglePasswordUnencrypted.isOn ? SignupPasswordInput.text : Utils.Sha256(SignupPasswordInput.text);
        authController.SignUp(SignupUsernameInput.text, signupPasswordEncrypted, (message) =>
        {
            // Whatever string SignUp passes back is shown unchanged.
            ErrorMessageText.text = message;

            ErrorMessagePanel.SetActive(true);
        });
    }

    /// <summary>
    /// Метод вывода ошибки на экран
    /// </summary>
    /// <param name="message">Выводимое сообщение</param>
    public void DisplayErrorMessage(string message)
    {
        ErrorMessageText.text = message;
        ErrorMessagePanel.SetActive(true);
    }

    /// <summary>
    /// Метод отображающий то, что не удалось произвести подключение
    /// </summary>
    public void DisplayUnableConnect() => unableConnectToServerPanel.SetActive(true);
}
