/*
 * Base chain validator whose four checks all report OK unless a subclass overrides them. Callers
 * set it up fluently with Use and AccordingTo, then call Validate to record the certificate and
 * time, then read the checks. The protected DoesNeed helpers let subclasses skip a check when the
 * acceptable message codes say it is not needed.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using com.aldalin.brasalor.CryptoCore.EDocument.Checker;
using com.aldalin.brasalor.CryptoCore.Providers;

namespace com.aldalin.brasalor.CryptoCore.Checking.Validators
{
	public class CertificateChainValidator
	{
		protected X509Certificate2 Certificate { get; set; }
		protected DateTime DateTimeContext { get; set; }
		protected int[] AcceptableMessageCodes { get; set; }
		protected ICryptoProvider CryptoProvider { get; set; }

		public CertificateChainValidator Use(ICryptoProvider cryptoProvider)
		{
			CryptoProvider = cryptoProvider;

			return this;
		}

		public CertificateChainValidator AccordingTo(int[] acceptableCodes)
		{
			AcceptableMessageCodes = acceptableCodes;

			return this;
		}

		/// <summary>
		/// Overrides must call this first, because the checks read Certificate and DateTimeContext.
		/// </summary>
		public virtual void Validate(X509Certificate2 certificate, DateTime dateTimeContext)
		{
			Certificate = certificate;
			DateTimeContext = dateTimeContext;
		}

		public virtual ItemCheckingResult CheckIssuerValid()
		{
			return new ItemCheckingResult(StatusCodes.OK);
		}

		public virtual ItemCheckingResult CheckRevocationValid()
		{
			return new ItemCheckingResult(StatusCodes.OK);
		}

		public virtual ItemCheckingResult CheckExpirationValid()
		{
			return new ItemCheckingResult(StatusCodes.OK);
		}

		public virtual ItemCheckingResult CheckAuthorityValid()
		{
			return new ItemCheckingResult(StatusCodes.OK);
		}

		/// <summary>
		/// Passes AcceptableMessageCodes as AccordingTo set it, which is null if AccordingTo was
		/// never called.
		/// </summary>
		protected bool DoesNeedCheckRevocation()
		{
			return MessageCodesRepository.DoesCheckRevocation(AcceptableMessageCodes);
		}

		protected bool DoesNeedCheckExpiration()
		{
			return MessageCodesRepository.DoesCheckExpirationValid(AcceptableMessageCodes);
		}

		protected bool DoesNeedCheckIssuer()
		{
			return MessageCodesRepository.DoesCheckIssuerValid(AcceptableMessageCodes);
		}

		protected bool DoesNeedCheckAuthority()
		{
			return MessageCodesRepository.DoesCheckAuthorityValid(AcceptableMessageCodes);
		}
	}
}
